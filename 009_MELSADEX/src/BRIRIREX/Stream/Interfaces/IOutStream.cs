using System;
using System.IO;

namespace BRIRIREX.Stream.Interfaces
{
	/// <summary>
	/// Interface implemented by all of our output readers/writer types. Similar to a StreamWriter
	/// except it removes the Line Feeds/Carriage returns on Windows platforms and creates a pausable
	/// stream in the concrete class.
	/// </summary>
	public interface IOutStream: IDisposable
	{
		/// <summary>
		/// Write a line to the output stream.
		/// </summary>
		/// <param name="outline">Line to write.</param>
		void WriteLine(string outline);
	}
}
