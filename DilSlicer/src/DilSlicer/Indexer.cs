/*
 * Finds the byte offset stored for a timestamp by binary search over an index file of 16-byte
 * records, each a double timestamp followed by an Int64 offset, sorted by timestamp. The data file
 * is only checked for existence, and only the index is read. A result of 0 means a file is missing
 * or the timestamp is outside the indexed range.
 */
using System.IO;

namespace DilSlicer
{
    internal interface IIndexer
    {
        long GetPositionForTimestamp(double timestamp);
    }

    internal class Indexer : IIndexer
    {
        private readonly string datFile;
        private readonly string idxFile;

        public Indexer(string datFilePath, string indexFilePath)
        {
            this.datFile = datFilePath;
            this.idxFile = indexFilePath;
        }

        public long GetPositionForTimestamp(double timestamp)
        {
            long position = 0;
            if (System.IO.File.Exists(this.datFile) && System.IO.File.Exists(this.idxFile))
            {
                // FileShare.ReadWrite lets the index be read while another stream still has it
                // open for writing.
                using (System.IO.FileStream fileStream = System.IO.File.Open(this.idxFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    long low = 0L;
                    fileStream.Seek(low, System.IO.SeekOrigin.Begin);
                    System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileStream);
                    double firstTimestamp = binaryReader.ReadDouble();
                    // high starts at the offset of the last record, not at the end of the file, so
                    // a 48-byte index gives high = 32 and recordsBetween = 2.
                    fileStream.Seek(-16L, System.IO.SeekOrigin.End);
                    long high = fileStream.Position;
                    double lastTimestamp = binaryReader.ReadDouble();
                    long recordsBetween = (high - low) / 16L;
                    if (timestamp >= firstTimestamp && timestamp <= lastTimestamp)
                    {
                        // The loop stops when low and high are adjacent records or the same
                        // record, keeping the timestamp at low at or below the target and the one
                        // at high above it, except when the target equals the last timestamp.
                        while (recordsBetween > 1L)
                        {
                            // Midpoint rounded down to a record boundary, e.g. low = 0 and high =
                            // 160 give 80.
                            long mid = low + (high / 16L - low / 16L) / 2L * 16L;
                            fileStream.Seek(mid, System.IO.SeekOrigin.Begin);
                            double midTimestamp = binaryReader.ReadDouble();
                            if (midTimestamp > timestamp)
                            {
                                // Moving high to mid keeps the target below the record at high.
                                high = mid;
                            }
                            else
                            {
                                // An exact match ends the search at this record.
                                if (!(midTimestamp < timestamp))
                                {
                                    low = mid;
                                    high = mid;
                                    break;
                                }
                                low = mid;
                            }
                            recordsBetween = (high - low) / 16L;
                        }
                    }
                    else
                    {
                        // Out-of-range timestamps skip the search and return 0.
                        return position;
                    }
                    // Reads the offset stored in the record at or just before the timestamp.
                    fileStream.Seek((timestamp == lastTimestamp ? high : low) + 8L, System.IO.SeekOrigin.Begin);
                    position = binaryReader.ReadInt64();
                }
            }
            return position;
        }
    }
}
