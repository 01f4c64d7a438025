namespace BRIRIREX.Logger.Interfaces
{
    ///////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// This interface indicates the capability to return a current timestamp and 
    /// return an elapsed time. These two facilities are the minimum necessary to 
    /// constitute a viable Timestamp provider.
    /// </summary>
    public interface ITimestampProvider
    {
        /// <summary>
        /// GetTimeStr is for display; GetTime returns seconds as a double.
        /// </summary>
        string GetTimeStr();
        double GetTime();
    }
}
