/*
 * Writes the sectioned text format that DatFileReader parses, holding data lines in a queue until
 * WriteData flushes them. The first WriteData call prepends "[Header]", the file header lines,
 * "[Data]" and the data header; later calls write only the queued lines. Each call opens a new
 * stream from the provider, so repeated calls build one file only if those streams append.
 */
using System;
using System.Collections.Generic;


using BRIRIREX.Stream.Interfaces;
using BRIRIREX.FileIO.Interfaces;



namespace MELSADEX
{
    public class DataHeaderNotDefinedException : Exception
    {
        public DataHeaderNotDefinedException(string s)
            : base(s)
        { }
    }

    public class DatfileWriterWriteFailure : Exception
    {
        public DatfileWriterWriteFailure(string s) : base(s) { }
    }

    public class DatFileWriter : IDatFileWriter
    {        
        private readonly IOutstreamProvider outstreamProvider;
        public List<string> FileHeader { get; set; }
        public string DataHeader { get; set; }        

        private readonly Queue<string> dataOut = new Queue<string>();

        /// <summary>
        /// This is cleared as soon as the header lines are staged, before the write is tried.
        /// </summary>
        private bool initialWrite = true;

        public DatFileWriter(IOutstreamProvider oProvider)
        {
            outstreamProvider = oProvider;            
            
        }

        public void RecordDataLine(string dataLine)
        {
            dataOut.Enqueue(dataLine);
        }

        public void WriteData()
        {
            List<string> datOut = new List<string>();
            if(initialWrite)
            {
                // The data header is required, while a null FileHeader just leaves the header
                // section empty.
                if (DataHeader == null)
                {
                    throw new DataHeaderNotDefinedException("The data header has not been defined.");
                }

                datOut.Add("[Header]");
                if (FileHeader != null)
                {
                    foreach (string header in FileHeader)
                    {
                        datOut.Add(header);
                    }
                }
                datOut.Add("[Data]");
                datOut.Add(DataHeader);
                initialWrite = false;
            }

            // Queued lines leave dataOut here, so after a DatfileWriterWriteFailure neither they
            // nor the header are written by a later call.
            while (dataOut.Count > 0)
            {
                datOut.Add(dataOut.Dequeue());
            }

            bool wasWritten = TryWrite(datOut);
            if (!wasWritten)
            {
                // The second attempt opens a new stream and writes the whole batch from the start.
                wasWritten = TryWrite(datOut);
            }
            if (!wasWritten)
            {
                throw new DatfileWriterWriteFailure("Failed to create file outstream. Could not write data to file.");
            }

        }

        /// <summary>
        /// Returns false for a null stream or an exception while writing. Exceptions from
        /// ProvideStream or from disposing the stream propagate to WriteData.
        /// </summary>
        private bool TryWrite(List<string> datOut)
        {
            bool result = false;
            using (IOutStream os = outstreamProvider.ProvideStream())
            {
                if(os != null)
                {
                    try
                    {
                        foreach (string dat in datOut)
                        {
                            os.WriteLine(dat);
                        }
                        result = true;
                    }
                    catch (Exception)
                    {
                        // try again
                    }
                }
            }
            return result;
        }
    }
}
