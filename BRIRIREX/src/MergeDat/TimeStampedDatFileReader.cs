using System;
using System.Collections.Generic;
using System.Linq;

using FileIO;
using BRIRIREX.FileIO.Interfaces;
using BRIRIREX.Logger.Interfaces;

namespace MergeDat
{
	/// <summary>
	/// Adds the ability to track Timestamp data to the DatFileReader.
	/// DataFile is expected to have time tags with data porcipating in this application.
	/// </summary>
	class TimestampedDatFileReader : DatFileReader, ITimestampedDatFileReader
	{
		/// <summary>
		/// -1 means no value yet. GetLastGoodReadTime tests &gt;= 0 and GetLastReadTimestamp tests
		/// &gt; -1.
		/// </summary>
		private double lastGoodReadTime = -1.0;
		private double lastReadTimestamp = -1.0;

		private int commentColumn = -1;
		private int timestampColumn = -1;
		public string TimestampColumnName { get; private set; }
		public string CommentColumnName { get; private set; }

		private bool hasCheckedFileHeader;
		private ITimestampProvider timestampProvider;

		public TimestampedDatFileReader(IFileReader _reader, ITimestampProvider _tsProvider) : base (_reader)
		{
			timestampProvider = _tsProvider;
			CommentColumnName = "";
			TimestampColumnName = "";
		}

		/// <summary>
		/// Gets the last good read time. -1 is returned if no data has been read.
		/// </summary>
		/// <returns><c>true</c>, if last good read time was gotten, <c>false</c> otherwise.</returns>
		/// <param name="timestamp">Timestamp.</param>
		public bool GetLastGoodReadTime(out double timestamp)
		{
			timestamp = lastGoodReadTime;
			return timestamp >= 0;
		}

		/// <summary>
		/// Gets the next datalines timestamp.
		/// </summary>
		/// <returns><c>true</c>, if next dataline timestamp was gotten, <c>false</c> otherwise.</returns>
		/// <param name="timestamp">Timestamp.</param>
		public bool GetNextDatalineTimestamp(out double timestamp)
		{
			// Peeks without removing the line. Returns false on an empty queue, a short row, or a
			// non-numeric field.
			timestamp = -1;
			if (data.Count > 0)
			{
				List<string> splitLine = new List<string>(data.Peek().Split(','));
				if (timestampColumn >= 0 && timestampColumn < splitLine.Count && double.TryParse(splitLine[timestampColumn], out timestamp))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the last timestamp that has been read. -1 is returned if no lines have been read.
		/// </summary>
		/// <returns><c>true</c>, if last read timestamp was gotten, <c>false</c> otherwise.</returns>
		/// <param name="timestamp">Timestamp.</param>
		public bool GetLastReadTimestamp(out double timestamp)
		{
			timestamp = lastReadTimestamp;
			return timestamp > -1;
		}

		/// <summary>
		/// Gets the next line.
		/// </summary>
		/// <returns>The next line.</returns>
		public override String GetNextDataLine ()
		{
			try
			{
				string nextLine = data.Dequeue ();
				List<string> splitLine = new List<string>(nextLine.Split(','));
				double ts;

				// A line with an unparsable timestamp is still returned, and lastReadTimestamp
				// keeps its previous value.
				if (timestampColumn >= 0 && timestampColumn < splitLine.Count && double.TryParse(splitLine[timestampColumn], out ts))
				{
					lastReadTimestamp = ts;
				}
				return nextLine;
			}
			catch (InvalidOperationException)
			{
				// Dequeue on an empty queue throws InvalidOperationException, which is turned into
				// NoDataException.
				throw new NoDataException ();
			}
		}

		/// <summary>
		/// Reads the file and locates the timestamp column during the first read.
		/// </summary>
		public override void ReadFile()
		{
			int preDataCount = data.Count;
			base.ReadFile();

			// check data line first
			for (int i = 0; i < dataHeader.Count; i++) { if (dataHeader [i] == "Time Stamp (sec)") { timestampColumn = i; break; } }

			// The file header is scanned once, after the data header is known. A line such as
			// "DATATYPE,TIME,3" gives timestampColumn 2, because file columns are 1-based.
			if (dataHeader.Count > 0 && !hasCheckedFileHeader)
			{
				foreach (string line in fileHeader)
				{
					List<string> splitLine = new List<string>(line.Split(','));
					if (splitLine.Count >= 3 && splitLine[0].Trim().ToUpper() == "DATATYPE")
					{
						if (splitLine[1].Trim().ToUpper() == "TIME")
						{
							int column;
							if (Int32.TryParse(splitLine[2], out column))
							{
								timestampColumn = column - 1;
							}
						}
						else if (splitLine[1].Trim().ToUpper() == "COMMENT")
						{
							int column;
							if (Int32.TryParse(splitLine[2], out column))
							{
								commentColumn = column - 1;
							}
						}
					}
				}

				if (timestampColumn < dataHeader.Count && timestampColumn >= 0)
				{
					TimestampColumnName = dataHeader[timestampColumn];
				}

				if (commentColumn < dataHeader.Count && commentColumn >= 0)
				{
					CommentColumnName = dataHeader[commentColumn];
				}

				hasCheckedFileHeader = true;
			}

			// Updated only when this read queued new lines. The value is wall-clock seconds from
			// the provider, not a data timestamp.
			if (preDataCount != data.Count)
			{
				lastGoodReadTime = timestampProvider.GetTime();
			}
		}
	}
}
