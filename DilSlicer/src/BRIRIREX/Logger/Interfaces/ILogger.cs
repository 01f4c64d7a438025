/*
 * Declares a logger that takes string data and has a separate Write step, and a time source that
 * returns the time as text or as a number.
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
