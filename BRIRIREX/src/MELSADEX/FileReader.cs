using BRIRIREX.FileIO.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace MELSADEX
{
    /// <summary>
    /// Each GetDataList call returns the lines added since the previous call, at most maxChunkSize
    /// bytes and cut back to a line feed. FileShare.ReadWrite lets the file be read while
    /// another process is writing it.
    /// </summary>
    class FileReader : IFileReader
    {
        /// <summary>
        /// This is static, so each construction overwrites it and the most recently built reader's
        /// limit applies to all instances.
        /// </summary>
        static long maxChunkSize = long.MaxValue;
        private readonly String inputFile;

        public FileReader(String filename, long maxChunk = long.MaxValue)
        {
            inputFile = filename;
            maxChunkSize = maxChunk;
        }

        private int posWas = 0;
        
        public Queue<String> GetDataList()
        {
            byte[] data = GetDataBufferFromFile();
            Queue<String> dataReturn = new Queue<string>();

            if (data == null || data.Length == 0)
                return dataReturn;

            MemoryStream ms = new MemoryStream(data);
            StreamReader streamReader = new StreamReader(ms);
            while (!streamReader.EndOfStream)
                dataReturn.Enqueue(streamReader.ReadLine());
            // Advancing by the bytes returned makes the next call start right after this chunk.
            posWas += data.Length;
            return dataReturn;
        }

       private byte[] GetDataBufferFromFile()
        {
            using (var fs = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                long fileMax = fs.Length;
                if (fileMax > posWas)
                {
                    long len = ((fileMax - posWas) > maxChunkSize) ? maxChunkSize : (fileMax - posWas);
                    long posSec = posWas + len;
                    // Step back from the chunk's last byte to the last LF, which ends both CRLF
                    // and LF lines; with no complete line yet there is nothing to return.
                    fs.Seek(posSec - 1, SeekOrigin.Begin);
                    while (fs.ReadByte() != 10)
                    {
                        if (fs.Position - 2 < posWas)
                            return null;
                        fs.Seek(-2, SeekOrigin.Current);
                    }

                    len = fs.Position - posWas;
                    byte[] newBuf = new byte[len];
                    fs.Position = posWas;
                    fs.Read(newBuf, 0, (int)len);
                    return newBuf;
                }
                return null;
            }
        }

    }
}
