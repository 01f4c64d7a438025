/*
 * Hands back file data as a queue of strings, read in first-in, first-out order.
 */
using System.Collections.Generic;

namespace BRIRIREX.FileIO.Interfaces
{
    public interface IFileReader
    {
        Queue<string> GetDataList();
    }
}
