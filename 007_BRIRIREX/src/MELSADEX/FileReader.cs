using BRIRIREX.FileIO.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace MELSADEX
{
    /// <summary>
    /// Each GetDataList call returns the lines added since the previous call, at most maxChunkSize
    /// bytes and cut back to a carriage return. FileShare.ReadWrite lets the file be read while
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
                    // The stream starts at 0, so this lands on posSec. The loop below then steps
                    // back one byte at a time (read 1, seek -2) until it reads a CR.
                    fs.Seek(posSec, SeekOrigin.Current);

                    int readVal;
                    while((readVal = fs.ReadByte()) != 13)
                        fs.Seek(-2, SeekOrigin.Current);

                    // Example: posWas 0 and len 100 give posSec 100. If the CR is at byte 89,
                    // Position is 90, and len becomes 100 - (100 - 90 - 1) = 91. The chunk ends
                    // after the byte following the CR, which is the LF when lines end in CRLF.
                    len -= (posSec - fs.Position - 1);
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
