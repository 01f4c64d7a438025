/*
 * Reads a growing file of brace-delimited records incrementally. Each ReadFile call reads the
 * bytes added since the last call, up to a chunk limit and cut back to the last '}', and splits
 * them into '{...}' strings in a queue. HasData and GetNextDataLine then hand those strings out
 * one at a time. The queue, read position and chunk limit are static, so all instances share them,
 * and each new instance resets the position and limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DilSlicer
{
    class InputFileReader : IInputFileReader
    {
        public class NoDataException : System.Exception
        {
            public NoDataException() { }
        }
        
        private readonly string _inputFile;
        private static readonly Queue<string> _dataQueue = new Queue<string>();
        private static long _posWas = 0;
        private static long _maxChunkSize = System.Int64.MaxValue;        

        public InputFileReader(string inFile, long maxChunk = System.Int64.MaxValue)
        {
            _inputFile = inFile;
            _maxChunkSize = maxChunk;
            _posWas = 0;
        }

        public void ReadFile()
        {
            byte[] dataBuff;
            try
            {
                dataBuff = GetInputDataBufferFromFile();
            }
            catch (System.Exception e)
            {
                string message = "Error reading from input file: " + e.Message;
                throw new System.ApplicationException(message);
            }
            if (dataBuff == null || dataBuff.Length == 0)
            {
                return;
            }
            ProcessDataBuffIntoDataQueue(dataBuff);
            // The position advances only after the chunk is queued, so the next call starts right
            // after the last '}' that was read.
            _posWas += dataBuff.Length;
        }

        private byte[] GetInputDataBufferFromFile()
        {
            using (var sourceStream = new FileStream(_inputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                long fileLength = sourceStream.Length;
                if (fileLength > _posWas)
                {
                    // Example: position 0, file length 100 and chunk limit 50 give count 50, and
                    // the stream is placed on byte 49 and stepped back until a '}' is read. If the
                    // brace sits at byte 45, the position is then 46, count becomes 50 - (50 - 46)
                    // = 46, and the buffer holds bytes 0 to 45.
                    long count = fileLength - _posWas > _maxChunkSize ? _maxChunkSize : fileLength - _posWas;
                    long seek = _posWas + count;
                    sourceStream.Seek(seek - 1, SeekOrigin.Current);
                    int read;
                    while (true)
                    {
                        read = sourceStream.ReadByte();
                        if (read == '}')
                        {
                            break;
                        }

                        // ReadByte advanced one byte, so going back two lands on the byte before
                        // the one just read.
                        sourceStream.Seek(-2, SeekOrigin.Current);
                    }
                    count -= seek - sourceStream.Position;
                    
                    byte[] buff = new byte[count];
                    sourceStream.Position = _posWas;
                    long numBytes = sourceStream.Read(buff, 0, (int)count);
                    Console.WriteLine("Read from file: " + numBytes + " new bytes");
                    return buff;
                }
                return null;
            }
        }

        private void ProcessDataBuffIntoDataQueue(byte[] dataBuff)
        {
            int index = 0;
            int beginIndex = 0;
            int endIndex = 0;
            bool foundStartIndex = false;
            for (index = 0; index < dataBuff.Length; index++)
            {
                // A '{' always restarts the record, so in "{a{b}c}" only "{b}" is queued, and a
                // '}' with no open '{' is ignored.
                if (dataBuff[index] == '{')
                {
                    beginIndex = index;
                    foundStartIndex = true;
                }
                else if (dataBuff[index] == '}')
                {
                    if (foundStartIndex)
                    {
                        endIndex = index;
                        string data = Encoding.UTF8.GetString(dataBuff, beginIndex, endIndex - beginIndex + 1);
                        _dataQueue.Enqueue(data);
                        foundStartIndex = false;
                    }
                }
            }

        }

        public bool HasData()
        {
            return _dataQueue.Count > 0;
        }
        
        public string GetNextDataLine()
        {
            try
            {
                return _dataQueue.Dequeue();
            }
            catch(InvalidOperationException)
            {
                // Dequeue on an empty queue is translated into NoDataException. Calling HasData
                // first avoids it.
                throw new InputFileReader.NoDataException();
            }
        }
    }
}
