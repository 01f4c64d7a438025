/*
 * Supplies a time reading both as text and as a double.
 */
namespace BRIRIREX.Logger.Interfaces
{
    public interface ITimestampProvider
    {
        string                  GetTimeStr              ();
        double                  GetTime                 ();
    }
}
