using System;
using BRIRIREX.Stream.Interfaces;

namespace BRIRIREX.Logger.Interfaces
{
	/// <summary>
	/// InfoLogger interface.
	/// </summary>
	public interface IInfoLogger
	{
		/// <summary>
		/// Logs the data for info/status logs.
		/// </summary>
		/// <param name="data">Data.</param>
		void LogData(String data);
		
		/// <summary>
		/// Write all the records to the file.
		/// </summary>
		void Write();
	}
}
