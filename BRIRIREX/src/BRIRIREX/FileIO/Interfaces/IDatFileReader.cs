/*
 * Declares a reader contract with a separate ReadFile step, a HasData check and line-at-a-time
 * retrieval, plus header access returned both as strings and as lists.
 */
using System.Collections.Generic;

namespace BRIRIREX.FileIO.Interfaces
{
    public interface IDatFileReader
    {        
        void                    ReadFile                ();
        bool                    HasData                 ();
        string                  GetNextDataLine         ();
        string                  GetDataHeader           ();
        List<string>            GetDataHeaderItems      ();
        List<string>            GetFileHeader           ();
    }
}
