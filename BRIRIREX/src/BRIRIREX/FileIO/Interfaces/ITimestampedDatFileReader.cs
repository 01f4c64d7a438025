/*
 * Extends IDatFileReader with timestamp and comment column names and three timestamp queries.
 */
namespace BRIRIREX.FileIO.Interfaces
{
    public interface ITimestampedDatFileReader : IDatFileReader
    {            
        string                  TimestampColumnName     { get; }
        string                  CommentColumnName       { get; }

        /// <summary>
        /// Each query returns a bool and passes its timestamp through an out double, which is
        /// assigned on every normal return, even when the bool is false.
        /// </summary>
        bool                    GetLastGoodReadTime     (out double timestamp);
        bool                    GetNextDatalineTimestamp(out double timestamp);
        bool                    GetLastReadTimestamp    (out double timestamp);
    }
}
