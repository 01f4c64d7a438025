/*
 * Declares a logger that takes text through LogData; Program calls Write after logging.
 */
namespace BRIRIREX.Logger.Interfaces
{
    public interface IInfoLogger
    {
        void LogData(string data);
        void Write();
    }
}
