/*
 * Buffers data lines and writes them to a file that opens with a [Header] section, optional file
 * header lines, a [Data] marker and a column header line before the data. The first WriteData
 * writes that preamble and requires DataHeader to be set; later calls add only the queued lines.
 * The file is opened for each write through the injected stream factory. It is overwritten on the
 * first successful open and appended to after that. Each write gets one retry, and lines are
 * requeued when both attempts fail.
 */
using System;
using System.Collections.Generic;
using Autofac;
using BRIRIREX.FileIO.Interfaces;
using BRIRIREX.Stream.Interfaces;
using Autofac.Features.Metadata;
using Autofac.Features.OwnedInstances;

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
        private readonly string outfilePath;
        private readonly Func<string, bool, Owned<IOutStream>> outstreamFactory;

        /// <summary>
        /// Cleared as soon as the preamble is built; if that write then fails, the preamble lines
        /// go back into dataOut with the data, so they are written on a later call.
        /// </summary>
        private bool initialWrite = true;
        /// <summary>
        /// Stays true until a factory call returns a stream, so the file is recreated only on the
        /// first successful open.
        /// </summary>
        bool overwrite = true;
        List<string> fileHeader;
        public List<string> FileHeader
        {
            get { return fileHeader; }
            set
            {
                fileHeader = value;
            }
        }
        readonly Queue<string> dataOut = new Queue<string>();
        string dataHeader;
        public string DataHeader
        {
            get { return dataHeader; }
            set
            {
                dataHeader = value;
            }
        }

        public DatFileWriter(string outPath, Func<string,bool,Owned<IOutStream>> _outstreamFactory)
        {
            this.outstreamFactory = _outstreamFactory;
            this.outfilePath = outPath;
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
                if (this.DataHeader == null)
                    throw new DataHeaderNotDefinedException("The data header has not been defined.");
                datOut.Add("[Header]");
                if (this.FileHeader != null)
                {
                    foreach (var line in this.FileHeader)
                    {
                        datOut.Add(line);
                    }
                }
                datOut.Add("[Data]");
                datOut.Add(this.DataHeader);
                initialWrite = false;
            }
            // The queue is drained into datOut. Written lines leave datOut, so the retry writes
            // only the rest.
            while (dataOut.Count > 0)
                datOut.Add(dataOut.Dequeue());

            // One retry is made. If the first attempt opened the file it has cleared overwrite, so
            // the retry appends rather than recreating the file.
            bool success = TryWrite(datOut);
            if (!success)
                success = TryWrite(datOut);
            if (!success)
            {
                // Lines still in datOut go back to the queue, so a later WriteData writes them in
                // their original order.
                foreach (var line in datOut)
                    dataOut.Enqueue(line);
                throw new DatfileWriterWriteFailure("Failed to create file outstream. Could not write data to file.");
            }

        }
        private bool TryWrite(List<string> datOut)
        {
            bool success = false;
            Owned<IOutStream> outstream = outstreamFactory(outfilePath, overwrite);
            if (outstream != null) {
                overwrite = false;
                try
                {
                    // Each line is removed only after WriteLine returns, so after an exception
                    // datOut holds exactly the lines not yet written.
                    while (datOut.Count > 0)
                    {
                        outstream.Value.WriteLine(datOut[0]);
                        datOut.RemoveAt(0);
                    }
                    success = true;
                }
                catch (Exception)
                {

                }             
            }
            outstream?.Dispose();
            return success;
        }
    }
}
