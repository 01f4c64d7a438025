/*
 * Declares an error log that takes text through LogData, with a separate Write step.
 */
namespace BRIRIREX.Logger.Interfaces
{
    public interface IErrorLogger
    {
        void                    LogData                 (string data);
        void                    Write                   ();
    }
}
