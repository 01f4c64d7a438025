/*
 * Writes a string to a fixed file path, making two attempts and throwing FileWriterWriteFailure if
 * both fail.
 */
using System.IO;

namespace DilSlicer
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1064:ExceptionsShouldBePublic")]
    public class FileWriterWriteFailure : System.Exception
    {
        public FileWriterWriteFailure(string s) :
            base(s)
        {
        }
    }

    class FileWriter : IFileWriter
    {
        private readonly string _outFile;

        public FileWriter(string outputFile)
        {
            _outFile = outputFile;
        }

        /// <summary>
        /// The caller's FileMode decides whether the file is created, truncated or appended. A
        /// failed first attempt is retried once with the same arguments.
        /// </summary>
        public void WriteToFile(string outString, FileMode mode)
        {
            bool success = TryWrite(outString, mode);
            if (!success)
            {
                success = TryWrite(outString, mode);
            }
            if (!success)
            {
                throw new FileWriterWriteFailure("Failed to create file outstream. Could not write data to file.");
            }
        }

        /// <summary>
        /// Returns false instead of throwing on any error. FileShare.Read lets other processes read
        /// the file while it is open for writing.
        /// </summary>
        private bool TryWrite(string outString, FileMode mode)
        {
            bool success = false;
            try
            {
                using (FileStream outStream = new FileStream(_outFile, mode, FileAccess.Write, FileShare.Read))
                {
                    using (StreamWriter writer = new StreamWriter(outStream))
                    {
                        writer.Write(outString);
                        success = true;
                    }
                }                
            }
            catch(System.Exception)
            {
            }
            return success;
        }
    }
}
