/*
 * Declares a logger that takes string data through LogData and has a separate Write step.
 */
using System;

namespace BRIRIREX.Logger.Interfaces
{
    public interface IInfoLogger
    {
        void LogData(String data);
        void Write();
    }
}
