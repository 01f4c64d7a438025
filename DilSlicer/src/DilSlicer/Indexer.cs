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
            long num = 0;
            if (System.IO.File.Exists(this.datFile) && System.IO.File.Exists(this.idxFile))
            {
                // ReadWrite sharing lets the index be read while another process still has it open
                // for writing.
                using (System.IO.FileStream fileStream = System.IO.File.Open(this.idxFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    long num2 = 0L;
                    fileStream.Seek(num2, System.IO.SeekOrigin.Begin);
                    System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileStream);
                    double num3 = binaryReader.ReadDouble();
                    // Each index record is 16 bytes, a double timestamp then a long offset, so
                    // this lands on the last record.
                    fileStream.Seek(-16L, System.IO.SeekOrigin.End);
                    long num4 = fileStream.Position;
                    double num5 = binaryReader.ReadDouble();
                    long num6 = (num4 - num2) / 16L;
                    if (timestamp >= num3 && timestamp <= num5)
                    {
                        while (num6 > 1L)
                        {
                            // Midpoint rounded down to a record boundary, e.g. num2 = 0 and num4 =
                            // 160 give 80.
                            long num7 = num2 + (num4 / 16L - num2 / 16L) / 2L * 16L;
                            fileStream.Seek(num7, System.IO.SeekOrigin.Begin);
                            double num8 = binaryReader.ReadDouble();
                            if (num8 > timestamp)
                            {
                                num4 = num7;
                            }
                            else
                            {
                                // An exact match ends the search with the reader just past this
                                // record's timestamp.
                                if (!(num8 < timestamp))
                                {
                                    num2 = num7;
                                    num4 = num7;
                                    break;
                                }
                                num2 = num7;
                            }
                            num6 = (num4 - num2) / 16L;
                        }
                    }
                    else
                    {
                        return num;
                    }
                    // Reads the offset stored in the record at or just before the timestamp.
                    fileStream.Seek((timestamp == num5 ? num4 : num2) + 8L, System.IO.SeekOrigin.Begin);
                    num = binaryReader.ReadInt64();
                }
            }
            return num;
        }
    }
}
