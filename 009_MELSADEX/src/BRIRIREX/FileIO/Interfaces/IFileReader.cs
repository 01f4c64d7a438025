using System.Collections.Generic;
using System.Linq;

namespace BRIRIREX.FileIO.Interfaces
{
	/// <summary>
	/// Lines come back as a queue, so they are taken first in, first out.
	/// </summary>
	public interface IFileReader
	{
		/// <summary>
		/// Returns the list of objects read from the file.
		/// </summary>
		/// <returns>The read objects.</returns>
		Queue<string> GetDataList();
	}
}
