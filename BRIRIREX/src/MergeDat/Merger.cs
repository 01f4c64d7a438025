using System;
using System.Collections.Generic;
using System.IO;

using MELSADEX;
using BRIRIREX.FileIO.Interfaces;
using BRIRIREX.Logger;

namespace MergeDat
{
	/// <summary>
	/// Merges the rows of the timestamped inputs into one output in time order. Each input row
	/// becomes one output row: its columns go where MergeInitializer maps them and the other
	/// columns stay empty. In continuous mode a row is written only when every input that is still
	/// growing has a row to compare it with, so a row that arrives later is never older than one
	/// already written.
	/// </summary>
	class Merger
	{
		/// <summary>
		/// An input that has brought no new rows for this many seconds is no longer waited for.
		/// </summary>
		private const double StaleAfterSec = 5;
		/// <summary>
		/// One ProcessData call merges for at most this long, so commands are still answered in time.
		/// </summary>
		private const double MaxCallMs = 100;

		private readonly List<ITimestampedDatFileReader> readers;
		private readonly DatFileWriter writer;
		private readonly MergeInitializer initializer;
		private readonly TimestampProvider timestampProvider;
		private readonly bool continuous;
		private readonly double startTime;
		/// <summary>
		/// Per input, input column index to output column index; null until the header is written.
		/// </summary>
		private Dictionary<int, Dictionary<int, int>> outputMap;
		private int columnCount;

		public Merger(Dictionary<string, object> config, List<ITimestampedDatFileReader> freaders, DatFileWriter fwriter, TimestampProvider tsProvider, InfoLogger logger, bool continuousMode)
		{
			readers = freaders;
			writer = fwriter;
			timestampProvider = tsProvider;
			continuous = continuousMode;
			initializer = new MergeInitializer(config, freaders, fwriter);
			startTime = tsProvider.GetTime();
		}

		/// <summary>
		/// Writes the rows that can be merged now. Returns lagging when rows were written,
		/// starting_up while a continuous merge still waits for an input's column header, and
		/// otherwise tracking (continuous) or complete (one-shot: every input is drained).
		/// Continuous only: throws TimestampOutOfOrderException when an input's time goes backwards.
		/// </summary>
		public PipeLineStatus ProcessData()
		{
			DateTime start = DateTime.UtcNow;
			if (outputMap == null && !WriteHeader())
				return PipeLineStatus.starting_up;

			bool merged = false;
			int next;
			while ((DateTime.UtcNow - start).TotalMilliseconds < MaxCallMs && (next = NextInput()) >= 0)
			{
				string[] items = readers[next].GetNextDataLine().Split(',');
				string[] row = new string[columnCount];
				foreach (var column in outputMap[next])
				{
					if (column.Key < items.Length)
						row[column.Value] = items[column.Key];
				}
				writer.RecordDataLine(String.Join(",", row));
				merged = true;
			}
			writer.WriteData();

			if (merged)
				return PipeLineStatus.lagging;
			return continuous ? PipeLineStatus.tracking : PipeLineStatus.complete;
		}

		/// <summary>
		/// Gives the writer its headers: the title, the TIME and COMMENT columns and the merged
		/// column names. A continuous merge waits until every input has its column header.
		/// </summary>
		private bool WriteHeader()
		{
			foreach (var reader in readers)
			{
				Read(reader);
				if (continuous && reader.GetDataHeaderItems().Count == 0)
					return false;
			}

			string timestampName = initializer.TimestampColumnName;
			string commentName = initializer.CommentColumnName;
			List<string> header = initializer.ConstructHeaderList();
			outputMap = initializer.ConstructOutputMap();
			columnCount = header.Count;

			List<string> fileHeader = new List<string>();
			if (initializer.OutputTitle != null)
				fileHeader.Add("TITLE," + initializer.OutputTitle);
			fileHeader.Add("DATATYPE,TIME," + (header.IndexOf(timestampName) + 1));
			if (commentName != "")
				fileHeader.Add("DATATYPE,COMMENT," + (header.IndexOf(commentName) + 1));
			writer.FileHeader = fileHeader;
			writer.DataHeader = String.Join(",", header);
			return true;
		}

		/// <summary>
		/// The input whose next row is the oldest, or -1 when no row may be written yet. A row
		/// without a readable time has no place in time order and is taken at once.
		/// </summary>
		private int NextInput()
		{
			int next = -1;
			double nextTime = 0;
			for (int i = 0; i < readers.Count; i++)
			{
				if (!readers[i].HasData())
					Read(readers[i]);

				double time, lastTime;
				if (!readers[i].HasData())
				{
					if (continuous && IsGrowing(readers[i]))
						return -1;
				}
				else if (!readers[i].GetNextDatalineTimestamp(out time))
				{
					return i;
				}
				else
				{
					if (continuous && readers[i].GetLastReadTimestamp(out lastTime) && time < lastTime)
						throw new TimestampOutOfOrderException();
					if (next < 0 || time < nextTime)
					{
						next = i;
						nextTime = time;
					}
				}
			}
			return next;
		}

		/// <summary>
		/// True while an input has brought rows (or the merge started) less than StaleAfterSec ago.
		/// </summary>
		private bool IsGrowing(ITimestampedDatFileReader reader)
		{
			double lastRead;
			reader.GetLastGoodReadTime(out lastRead);
			return timestampProvider.GetTime() - Math.Max(lastRead, startTime) < StaleAfterSec;
		}

		private void Read(ITimestampedDatFileReader reader)
		{
			try
			{
				reader.ReadFile();
			}
			catch (FileNotFoundException) when (continuous)
			{
				// A continuous merge waits for an input that does not exist yet.
			}
		}
	}
}
