using System;
using System.IO;

namespace BRIRIREX.Stream.Interfaces
{
	/// <summary>
	/// OutstreamProvider interface.
	/// </summary>
	public interface IOutstreamProvider
	{
		/// <summary>
		/// Provides a OutStream item based on a hint provided by the property ProvideOverwriteText.
		/// </summary>
		/// <returns>The outstream item.</returns>
		IOutStream ProvideStream();
		
		/// <summary>
		/// If <c>true</c> overwrite existing text as needed by this interface.
		/// </summary>
		Boolean OverwriteText
		{
			// Set this before ProvideStream, because the provider reads it as the hint for the
			// stream it returns.
			get;set;
		}
	}
}
