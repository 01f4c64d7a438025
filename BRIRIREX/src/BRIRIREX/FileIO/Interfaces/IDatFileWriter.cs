/*
 * Declares a writer with settable file and data headers, where lines are passed to RecordDataLine
 * and output goes through a separate WriteData call.
 */
using System.Collections.Generic;

namespace BRIRIREX.FileIO.Interfaces
{
    public interface IDatFileWriter
    {
        List<string>            FileHeader              { get; set; }
        string                  DataHeader              { get; set; }

        void                    RecordDataLine          (string dataLine);
        void                    WriteData               ();
    }
}
