/*
 * Declares a source of the current time as both a string and a double.
 */
using System;

namespace BRIRIREX.Logger.Interfaces
{
    public interface ITimestampProvider
    {
        String GetTimeStr();
        double GetTime();
    }
}
