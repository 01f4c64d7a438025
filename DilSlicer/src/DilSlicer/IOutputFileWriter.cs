/*
 * Declares what an output file receives: a file header with a title and column names, a scan
 * header paired with a time value, and raw data strings.
 */
using System.Collections.Generic;

namespace DilSlicer
{
    /// <summary>
    /// Interface for Output File writers.
    /// </summary>
    public interface IOutputFileWriter
    {
        void WriteFileHeader(string dataFileTitle, List<string> dataColumnNamesList);
        void WriteScanHeader(Dictionary<string, string> scanHeader, double time);
        void WriteOutputDataToFile(string outString);
    }
}
