using System;

/*
 * Definitation of the iOutStream and iOutStreamProvider interfaces
 * known methods:
 * dispose method implemented by outstream
 * 
 */

namespace BRIRIREX.Stream.Interfaces
{
    public interface IOutStream : IDisposable
    {
        /// <summary>
        /// writes a line to the stream.
        /// </summary>
        /// <param name="outline">the line to write</param>
        void WriteLine(string outline);
    }

    public interface IOutstreamProvider
    {
        bool OverwriteText { get; set; }

        /// <summary>
        /// The returned stream is IDisposable, so the caller should dispose it after its last
        /// WriteLine.
        /// </summary>
        IOutStream ProvideStream();

    }
}
