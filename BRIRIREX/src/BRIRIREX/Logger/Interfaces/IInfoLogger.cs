/*
 * Mirrors IErrorLogger's LogData and Write members as a separate interface.
 */
namespace BRIRIREX.Logger.Interfaces
{
    public interface IInfoLogger
    {
        void                    LogData                 (string data);
        void                    Write                   ();
    }
}
