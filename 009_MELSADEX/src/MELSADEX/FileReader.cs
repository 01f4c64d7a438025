using System.Collections.Generic;
using System.IO;
using BRIRIREX.FileIO.Interfaces;

namespace MELSADEX
{
    /// <summary>
    /// Reads the input file in chunks and remembers its position, so repeated calls return only
    /// data past what was already read.
    /// </summary>
    class FileReader : IFileReader
    {
        /// <summary>
        /// Construct the file reader.
        /// </summary>
        /// <param name="filename">The name of the file to open for reading.</param>
        public FileReader(string filename, long maxChunk = long.MaxValue)
        {
            inputFile = filename;
            maxChunkSize = maxChunk;
        }
        /// <summary>
        /// Read all data from the input file into memory.
        /// </summary>
        /// <returns>A Queue of strings from the input file.</returns>
        public Queue<string> GetDataList()
        {
            byte[] dataBuffer = GetDataBufferFromFile();
            Queue<string> queuedData = new Queue<string>();
            // An empty queue means nothing new has appeared since the last read.
            if (dataBuffer == null || dataBuffer.Length == 0)
            {
                return queuedData;
            }
            var memStream = new MemoryStream(dataBuffer);
            var streamReader = new StreamReader(memStream);
            while (!streamReader.EndOfStream)
            {
                queuedData.Enqueue(streamReader.ReadLine());
            }
            // Advances by the bytes consumed, so the next call starts after the last complete
            // line.
            posWas += dataBuffer.Length;
            return queuedData;
        }
        /// <summary>
        /// Reads data from the input file starting at the last position and gets enough extra to read until the next newline.
        /// </summary>
        /// <returns>A byte array containing the read data.</returns>
        private byte[] GetDataBufferFromFile()
        {
            // FileShare.ReadWrite allows reading while another process still has the file open for
            // writing.
            using (FileStream fs = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                long fileSize = fs.Length;
                if (fileSize > posWas)
                {
                    // Reads at most maxChunkSize bytes. With a 1000-byte file, posWas 200 and a
                    // chunk of 500, this gives 500.
                    long sizeToRead = fileSize - posWas > maxChunkSize 
                                        ? maxChunkSize
                                        : fileSize - posWas;
                    // go until next line
                    long curPos = posWas + sizeToRead;
                    // The stream is at 0 after opening, so this lands at posWas + sizeToRead. The
                    // loop then reads one byte and steps back two, scanning backwards for a
                    // carriage return (13).
                    fs.Seek(curPos, SeekOrigin.Current);
                    int foundNewLine;
                    while (true)
                    {
                        foundNewLine = fs.ReadByte();
                        if (foundNewLine == 13)
                        {
                            break;
                        }
                        if (fs.Position - 2 < posWas)
                        {
                            fs.Position = curPos - 1;
                            break;
                        }
                        fs.Seek(-2, SeekOrigin.Current);
                        
                    }
                    // Trims the read to end just past the carriage return. With curPos 700 and the
                    // CR at 650, Position is 651, so 48 is removed and the buffer ends at 652.
                    // That keeps the CR and the byte after it, and leaves the partial line for the
                    // next call.
                    sizeToRead -= curPos - fs.Position - 1;
                    byte[] buf = new byte[sizeToRead];
                    fs.Position = posWas;
                    fs.Read(buf, 0, (int)sizeToRead);
                    return buf;
                }
                return null;
            }
        }
        int posWas = 0;
        string inputFile;
        /// <summary>
        /// Static, so every instance shares the value from the most recent constructor call.
        /// </summary>
        static private long maxChunkSize = long.MaxValue;
    }
}
