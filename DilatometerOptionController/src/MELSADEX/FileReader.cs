using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using BRIRIREX.FileIO.Interfaces;

namespace MELSADEX
{
    /// <summary>
    /// Reads a file that may still be growing. Each call returns only the lines added since the
    /// last call, cut at a line end.
    /// </summary>
    class FileReader : IFileReader
    {
        private readonly string inputFile;
        static long maxChunkSize = Int64.MaxValue;
        private int posWas = 0;

        public FileReader(string filename, Int64 maxChunk = Int64.MaxValue)
        {
            inputFile = filename;
            maxChunkSize = maxChunk;
        }
        public Queue<string> GetDataList()
        {
            Queue<string> dataList = new Queue<string>();
            byte[] data = GetDataBufferFromFile();
            if (data == null || data.Length == 0)
                return dataList;
            Stream oStream = new MemoryStream(data);
            System.IO.StreamReader myReader = new System.IO.StreamReader(oStream);
            while (!myReader.EndOfStream)
            {

                dataList.Enqueue(myReader.ReadLine());
            }
            // posWas advances by the bytes consumed, so the next call starts where this one
            // stopped.
            posWas = posWas + data.Length;
            return dataList;
        }

        private byte[] GetDataBufferFromFile()
        {


            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (var fs = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                long length = fs.Length;

                // When nothing is new this returns null, and GetDataList turns that into an empty
                // queue.
                if (length > posWas)
                {
                    long currentReadSize = (length - posWas) > maxChunkSize ? maxChunkSize : (length - posWas);
                    long posNow = posWas + currentReadSize;
                    fs.Seek(posNow, SeekOrigin.Current);
                    int lb;
                    // Steps backward from the cut until it reads a line feed, so a chunk
                    // never ends partway through a line.
                    fs.Seek(-1, SeekOrigin.Current);
                    do
                    {
                        lb = fs.ReadByte();
                        if (lb == '\n')
                            break;
                        if (fs.Position - 2 < posWas)
                            break;
                        // Else we go back two spots (1 for new byte and 1 for old byte).
                        fs.Seek(-2, SeekOrigin.Current);
                    } while (true);
                    if (lb == '\n')
                    {
                        // At this point we are just past the last line feed, which ends the chunk.
                        currentReadSize = fs.Position - posWas;
                    }
                    else if ((length - posWas) <= maxChunkSize)
                    {
                        // The last line has no line end yet, so it is left for a later call.
                        return null;
                    }



                    byte[] buff = new byte[currentReadSize];
                    fs.Position = posWas;
                    var b = fs.Read(buff, 0, (int)currentReadSize);

                    return buff;
                }

                return null;




            }
        }
    }
}
