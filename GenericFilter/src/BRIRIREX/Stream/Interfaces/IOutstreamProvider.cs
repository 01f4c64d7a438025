namespace BRIRIREX.Stream.Interfaces
{
    /// //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Wrapper for a text output file
    /// </summary>
    public interface IOutstreamProvider
    {
        /// <summary>
        /// Each returned stream is IDisposable; the caller owns and disposes it.
        /// </summary>
        IOutStream ProvideStream();
        
        /// //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// This bool determines weather or not to overwrite the text in an output
        /// file. If this value is set to false it appends the new text to the end of
        /// the file. If it is true it overwrites everything that is in the file.
        /// </summary>
        bool OverwriteText { get; set; }
    }
}
