/*
 * Declares a disposable output stream that writes lines, and a provider that hands one out and
 * carries an overwrite-text flag.
 */
using System;
using System.IO;

namespace BRIRIREX.Stream.Interfaces
{
	public interface IOutStream: IDisposable
	{
		void WriteLine(string outline);
	}

    public interface IOutstreamProvider
    {
        bool OverwriteText { get; set; }

        IOutStream ProvideStream();
    }
}
