using System;
using System.Collections.Generic;
using System.IO;
using DilatometerOptionController;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DatfileRecordAccess
{
    internal class AccessPaths
    {
        public AccessPaths(string datfile, string index)
        {
            Datfile = datfile;
            Index = index;
        }

        public string Datfile { get; private set; }
        public string Index { get; private set; }
    }

    /// <summary>
    /// Reads a project's raw data file (one JSON record a line, each followed by a comma) through its
    /// index, which DatafileIndexer writes: 16-byte records of a double timestamp and the Int64 byte
    /// offset of that record's line, in file order. Both files stay open for writing by others.
    /// </summary>
    internal class DatfileRecordAccess : IDatfileRecordAccess
    {
        internal const int RecordSize = 16;
        private readonly AccessPaths paths;

        public DatfileRecordAccess(AccessPaths paths)
        {
            this.paths = paths;
        }

        /// <summary>
        /// The "time" of a record line, or null for a line that is no record or has no time.
        /// </summary>
        internal static double? TimeOf(string line)
        {
            try
            {
                var time = JObject.Parse(line.Trim().TrimEnd(','))["time"];
                return time == null ? (double?)null : (double)time;
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        internal static FileStream OpenShared(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }

        /// <summary>
        /// 0 while the index holds no record.
        /// </summary>
        public double GetFirstTimestamp()
        {
            using (var index = new BinaryReader(OpenShared(paths.Index)))
                return index.BaseStream.Length < RecordSize ? 0 : TimeAt(index, 0);
        }

        public double GetLastTimestamp()
        {
            using (var index = new BinaryReader(OpenShared(paths.Index)))
                return index.BaseStream.Length < RecordSize ? 0 : TimeAt(index, index.BaseStream.Length / RecordSize - 1);
        }

        /// <summary>
        /// The time of the last finished line of the raw file itself, for checking the index against
        /// it; 0 when there is none.
        /// </summary>
        public double GetLastTimestampFromRawfile()
        {
            using (var data = OpenShared(paths.Datfile))
            {
                data.Seek(Math.Max(0, data.Length - 65536), SeekOrigin.Begin);
                var lines = new StreamReader(data).ReadToEnd().Split('\n');
                // The text after the last line break is a line still being written.
                for (int i = lines.Length - 2; i >= 0; i--)
                {
                    var time = TimeOf(lines[i]);
                    if (time.HasValue) return time.Value;
                }
                return 0;
            }
        }

        /// <summary>
        /// Up to count records at or before the timestamp, nearest first, as a JSON array.
        /// </summary>
        public string GetRecordsBefore(double timestamp, int count)
        {
            return Records(timestamp, count, -1);
        }

        /// <summary>
        /// Up to count records at or after the timestamp, nearest first, as a JSON array.
        /// </summary>
        public string GetRecordsAfter(double timestamp, int count)
        {
            return Records(timestamp, count, 1);
        }

        private string Records(double timestamp, int count, int step)
        {
            var records = new List<string>();
            using (var index = new BinaryReader(OpenShared(paths.Index)))
            using (var data = new StreamReader(OpenShared(paths.Datfile)))
            {
                long total = index.BaseStream.Length / RecordSize;
                long i = step < 0 ? Count(index, timestamp, true) - 1 : Count(index, timestamp, false);
                for (; i >= 0 && i < total && records.Count < count; i += step)
                {
                    index.BaseStream.Seek(i * RecordSize + 8, SeekOrigin.Begin);
                    data.BaseStream.Seek(index.ReadInt64(), SeekOrigin.Begin);
                    data.DiscardBufferedData();
                    records.Add(data.ReadLine().Trim().TrimEnd(','));
                }
            }
            return "[" + string.Join(",", records) + "]";
        }

        private static double TimeAt(BinaryReader index, long record)
        {
            index.BaseStream.Seek(record * RecordSize, SeekOrigin.Begin);
            return index.ReadDouble();
        }

        /// <summary>
        /// The number of index records timed before the timestamp, or at it too when inclusive.
        /// </summary>
        private static long Count(BinaryReader index, double timestamp, bool inclusive)
        {
            long low = 0, high = index.BaseStream.Length / RecordSize;
            while (low < high)
            {
                long mid = (low + high) / 2;
                double time = TimeAt(index, mid);
                if (time < timestamp || (inclusive && time == timestamp)) low = mid + 1;
                else high = mid;
            }
            return low;
        }
    }
}
