/*
 * Declares a writer that holds a file header and a data header and takes data lines one by one
 * before writing.
 */
using System;
using System.Collections.Generic;

namespace BRIRIREX.FileIO.Interfaces
{
    public interface IDatFileWriter
    {
        List<string> FileHeader { get; set; }
        String DataHeader { get; set; }
        void RecordDataLine( String dataLine );
        void WriteData();
    }
}
