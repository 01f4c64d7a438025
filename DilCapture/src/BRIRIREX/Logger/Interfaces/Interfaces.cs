/*
 * Contracts for a logger that takes data and writes it, and a source of string and numeric time.
 */
namespace BRIRIREX.Logger.Interfaces
{
    public interface IInfoLogger
    {
        void LogData(string data);
        void Write();
    }

    public interface ITimestampProvider
    {
        string GetTimeStr();
        double GetTime();
    }
}
