using System.Collections.Generic;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;

namespace BRIRIREX.FileIO.Interfaces
{
	/// <summary>
	/// Transformer sets both headers before writing, records each line, then calls WriteData at the
	/// end of each cycle.
	/// </summary>
	public interface IDatFileWriter
	{
		
		/// <summary>
		/// Write or update the file header.
		/// </summary>
		List<string> FileHeader
		{
			get;set;
		}
		
		/// <summary>
		/// Write or update the data header.
		/// </summary>
		string DataHeader{ get;set;}
		
		/// <summary>
		/// Records a line for the file.
		/// </summary>
		/// <param name="dataLine">Data line.</param>
		void RecordDataLine(string dataLine);
		
		/// <summary>
		/// Write all the records file to the file.
		/// </summary>
		void WriteData();
	}
}
