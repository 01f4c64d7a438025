using BRIRIREX.Stream.Interfaces;
using System;
using System.Collections.Generic;

namespace GenericFilter
{
	/// <summary>
	/// Queues data lines and appends them to the output stream in batches. The header block goes
	/// out only once.
	/// </summary>
	public class DatFileWriter : IDatFileWriter
	{
		private IOutstreamProvider outstreamProvider;

		private Queue<string> dataOut = new Queue<string>();
		private bool initialWrite = true;

		public List<string> FileHeader { get; set; }
		public string DataHeader { get; set; }

		public DatFileWriter(IOutstreamProvider oProvider) {
			outstreamProvider = oProvider;
		}

		public void RecordDataLine(string dataLine)
		{
			dataOut.Enqueue(dataLine);
		}

		public void WriteData()
		{
			List<string> dataLinesOut = new List<string>();

			// FileHeader and DataHeader must be set before the first call. The flag clears only
			// once the write below succeeds.
			if (initialWrite)
			{
				dataLinesOut.Add("[Header]");
				foreach (string h in FileHeader)
				{
					dataLinesOut.Add(h);
				}
				dataLinesOut.Add("[Data]");
				dataLinesOut.Add(DataHeader);
			}

			// The queue is copied here and emptied only after a successful write, so failed
			// lines are kept for the next call.
			foreach (string d in dataOut)
			{
				dataLinesOut.Add(d);
			}

			// One retry, then DatfileWriterWriteFailure.
			bool success = TryWrite(dataLinesOut);
			if (!success)
			{
				success = TryWrite(dataLinesOut);
			}

			if (!success)
			{
				throw new DatfileWriterWriteFailure("Failed to create file outstream. Could not write data to file.");
			}

			initialWrite = false;
			dataOut.Clear();
		}

		/// <summary>
		/// Returns false on a null stream or any write exception. The stream is disposed either
		/// way.
		/// </summary>
		private bool TryWrite(List<string> datOut)
		{
			bool success = false;
			using (var oStream = outstreamProvider.ProvideStream())
			{
				if (oStream != null)
				{
					try
					{
						foreach (string d in datOut)
						{
							oStream.WriteLine(d);
						}
						success = true;
					}
					catch (Exception)
					{
					}
				}
			}
			return success;
		}
	}
}
