using System;
using System.IO;
using BRIRIREX.Stream.Interfaces;

namespace BRIRIREX.Stream
{

	/// <inheritdoc />
	/// <summary>
	/// A class to provide a wrapper around an out stream.
	/// </summary>
	class OutfileStream : IOutStream, IDisposable
	{
		#region fields
		private readonly StreamWriter theWriter;
		#endregion

		#region constructors
		/// <summary>
		/// Set the StreamWriter
		/// </summary>
		/// <param name="sw"></param>
		public OutfileStream(StreamWriter sw)
		{
			// Disposing this object also disposes the writer passed in.
			theWriter = sw;
		}

		#endregion

		#region writefunctions

		/// <summary>
		/// Writes the line to the associated file
		/// </summary>
		/// <param name="outline"></param>
		public void WriteLine(string outline)
		{
			// With a null writer, both WriteLine and Dispose do nothing.
			theWriter?.WriteLine(outline);
		}

		public void Write(string data) { theWriter?.Write(data); }
		#endregion
		#region disposablepattern
		/// <summary>
		/// Passes Dispose call to StreamWriter class
		/// </summary>
		public void Dispose()
		{
			theWriter?.Dispose();
		}
		#endregion
	}
}
