using System;
using BRIRIREX.Stream.Interfaces;

namespace BRIRIREX.Logger.Interfaces
{
	/// <summary>
	/// ErrorLogger interface.
	/// </summary>
	public interface IErrorLogger
	{
		/// <summary>
		/// Logs the data to the error log.
		/// </summary>
		/// <param name="data">Data.</param>
		void LogData(String data);
		
		/// <summary>
		/// Write all error log data to the file.
		/// </summary>
		void Write();
	}
}
