/*
 * Declares a reader that returns its data as a first-in, first-out queue of strings.
 */
using System.Collections.Generic;

namespace BRIRIREX.FileIO.Interfaces
{
    public interface IFileReader
    {
        Queue<string>           GetDataList               ();
    }
}
