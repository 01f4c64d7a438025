/*
 * Buffers data lines and writes them to an output stream in the .dat layout. The first write adds
 * a [Header] section with the file header lines, then [Data] and the data header line. Every write
 * then adds the queued data lines. DataHeader must be set before the first WriteData call, and
 * later calls emit data lines only.
 */
using System;
using System.Collections.Generic;
using BRIRIREX.Stream.Interfaces;

namespace MELSADEX
{
    public class DataHeaderNotDefinedException : Exception
    {
        public DataHeaderNotDefinedException(string s) : base(s)
        {
            
        }
        
    }
    public class DatFileWriter : BRIRIREX.FileIO.Interfaces.IDatFileWriter
    {
        public DatFileWriter(IOutstreamProvider oProvider)
        {
            outstreamProvider = oProvider;
        }

        public List<string> FileHeader { get; set; }

        public string DataHeader { get; set; }

        public void RecordDataLine(string dataLine)
        {
            dataOut.Enqueue(dataLine);
        }

        public void WriteData()
        {
            List<string> LinesOut = new List<string>();
            if (initialWrite)
            {
                // Throwing here leaves initialWrite true, so the header block is still written
                // once DataHeader has been set.
                if (DataHeader == null) throw new DataHeaderNotDefinedException("The data header has not been defined.");

                LinesOut.Add("[Header]");
                if (FileHeader != null)
                {
                    foreach (string s in FileHeader)
                    {
                        LinesOut.Add(s);
                    }
                }
                LinesOut.Add("[Data]");
                LinesOut.Add(DataHeader);
                initialWrite = false;
            }
            while (dataOut.Count > 0) LinesOut.Add(dataOut.Dequeue());
            // All lines are gathered first and then written in one pass through a new stream for
            // this call.
            using (var outStream = outstreamProvider.ProvideStream())
            {
                foreach (string s in LinesOut) outStream.WriteLine(s);
            }
        }

        IOutstreamProvider outstreamProvider;
        Queue<string> dataOut = new Queue<string>();
        /// <summary>
        /// It is cleared once the header block has been queued, so each writer emits that block at
        /// most once.
        /// </summary>
        bool initialWrite = true;
    }
}
