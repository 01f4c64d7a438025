using System;

namespace BRIRIREX.Stream.Interfaces
{
    /// <summary>
    /// OutStreams write to an underlying data structure such as a file.
    /// </summary>
    public interface IOutStream : IDisposable
    {
        void WriteLine(String outline);
        void Write( String data );
    }

    public interface IOutstreamProvider
    {
        Boolean OverwriteText { get; set; }
        /// <summary>
        /// Each returned stream is disposable, so dispose it to release the underlying structure.
        /// </summary>
        IOutStream ProvideStream();
    }
}
