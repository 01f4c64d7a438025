/*
 * Declares a line-oriented output stream that extends IDisposable, so callers can release it in a
 * using block.
 */
using System;

namespace BRIRIREX.Stream.Interfaces
{
    public interface IOutStream : IDisposable
    {
        void                    WriteLine                (string outline);
    }
}
