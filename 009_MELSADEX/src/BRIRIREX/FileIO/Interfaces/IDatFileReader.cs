using System.Collections.Generic;
using System.Linq;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;

namespace BRIRIREX.FileIO.Interfaces
{
	/// <summary>
	/// Transformer calls ReadFile once per cycle, then takes lines while HasData is true.
	/// GetDataHeader and GetFileHeader are read only after the first data line is available.
	/// </summary>
	public interface IDatFileReader
	{
		/// <summary>
		/// Read the file and hands over control to the concrete implementation of DatFileReader for further processing
		/// </summary>
		void ReadFile();

		/// <summary>
		/// Returns whether or not the reader has data to be consumed by the transformer.
		/// </summary>
		bool HasData();

		/// <summary>
		/// Gets the next data line from the reader for consumption by the tranform.
		/// </summary>
		/// <returns>The next data line.</returns>
		string GetNextDataLine();
		
		/// <summary>
		/// Gets the header read from the file.
		/// </summary>
		/// <returns>The header string.</returns>
		string GetDataHeader();
		
		/// <summary>
		/// Gets the header fields.
		/// </summary>
		/// <returns>The header fields.</returns>
		List<string> GetDataHeaderItems();

		/// <summary>
		/// Gets the file header.
		/// </summary>
		/// <returns>The file header items.</returns>
		List<string> GetFileHeader ();
	}
}
