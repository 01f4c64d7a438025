/*
 * Declares an internal writer that puts a string into a file using a FileMode the caller chooses.
 */
using System.IO;

namespace DilSlicer
{
    internal interface IFileWriter
    {
        void WriteToFile(string outString, FileMode mode);
    }
}
