/*
 * Buffers data rows and writes them out through a stream provider. The [Header] block, optional
 * file-header lines, the [Data] marker and the column line are emitted only before the first
 * successful batch. Callers set DataHeader, and optionally FileHeader, before the first WriteData,
 * queue rows with RecordDataLine and call WriteData to flush. Each flush opens a new stream and
 * gets one retry.
 */
using System;
using System.Collections.Generic;
using BRIRIREX.Stream.Interfaces;
using BRIRIREX.FileIO.Interfaces;

namespace MELSADEX
{
    public class DataHeaderNotDefinedException : Exception
    {
        public DataHeaderNotDefinedException(string s) : base(s) { }
    }

    public class DatfileWriterWriteFailure : Exception
    {
        public DatfileWriterWriteFailure(string s) : base(s) { }
    }

    public class DatFileWriter : IDatFileWriter
    {
        private readonly Queue<string> dataOut = new Queue<string>();
        private readonly IOutstreamProvider outstreamProvider;       
        private bool initialWrite = true;

        public List<string> FileHeader { get; set; }
        public string DataHeader { get; set; }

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
            if (initialWrite)
            {
                // Checked only on the first write; later batches need no header.
                if(DataHeader == null)
                    throw new DataHeaderNotDefinedException("The data header has not been defined.");
                datOut.Add("[Header]");
                if (FileHeader != null)
                {
                    foreach (string s in FileHeader)
                        datOut.Add(s);
                }
                datOut.Add("[Data]");
                datOut.Add(DataHeader);
            }
            datOut.AddRange(dataOut);
            bool success = TryWrite(datOut);
            if (!success)
                success = TryWrite(datOut);
            if (!success)
                throw new DatfileWriterWriteFailure("Failed to create file outstream. Could not write data to file.");
            // The flag and the queue clear only after a write succeeds, so a later call writes a
            // failed batch again.
            initialWrite = false;
            dataOut.Clear();
        }


        private bool TryWrite(List<string> datOut)
        {
            bool success = false;
            using (IOutStream outstream = outstreamProvider.ProvideStream())
            {
                // A null stream from the provider counts as a failed attempt rather than an
                // exception.
                if (outstream != null)
                {
                    try
                    {
                        foreach (string dataOut in datOut)
                        {
                            outstream.WriteLine(dataOut);
                        }
                        // Set only after every line was written, so any exception from WriteLine
                        // makes the attempt fail.
                        success = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return success;
        }
    }
}
