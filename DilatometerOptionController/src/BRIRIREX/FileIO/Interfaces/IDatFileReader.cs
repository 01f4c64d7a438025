/*
 * Declares a reader for a data file that keeps a file header and a column header apart from the
 * data lines, which it hands out one at a time.
 */
using System;
using System.Collections.Generic;

namespace BRIRIREX.FileIO.Interfaces
{
    public interface IDatFileReader
    {
        void ReadFile();
        Boolean HasData();
        String GetNextDataLine();
        String GetDataHeader();
        List<String> GetDataHeaderItems();
        List<String> GetFileHeader();
    }
}
