using System;

namespace MELSADEX
{
    /// <summary>
    /// Base Exception Class for GetThatWire.
    /// </summary>
    public class MELSADEXException : Exception
    {
        /// <summary>
        /// Derives directly from Exception, so catching CompilerException does not catch it.
        /// </summary>
        public MELSADEXException(string message) : base(message) { }
    }
}
