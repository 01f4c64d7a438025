/*
 * Wraps a StreamWriter opened through a file-system wrapper, either creating the file afresh or
 * appending to it, and forwards writes and disposal to it. Every member checks the writer for null
 * before using it.
 */
using System;
using BRIRIREX.Stream.Interfaces;
using SystemWrapper.IO;
using System.IO;

namespace BRIRIREX.Stream
{
    class OutfileStream : IOutStream, IDisposable
    {
        readonly StreamWriter theWriter;

        public OutfileStream(IFileWrap file, string fileName, bool overwriteFile)
        {
            // CreateText replaces any existing content, while AppendText keeps it and creates the
            // file if it is absent.
            if (overwriteFile)
            {
                theWriter = file.CreateText(fileName).StreamWriterInstance;
            }
            else
            {
                theWriter = file.AppendText(fileName).StreamWriterInstance;
            }
        }
        public void WriteLine(string outline)
        {
            if (theWriter != null)
                theWriter.WriteLine(outline);
        }

        public void Write(string data)
        {
            if (theWriter != null)
                theWriter.Write(data);
        }

        public void Dispose()
        {
            if (theWriter != null)
            {
                theWriter.Dispose();

            }
        }
    }
}
