/*
 * Extends the data file reader with named timestamp and comment columns and three timestamp
 * queries, each reporting success as a bool and giving the time through an out double.
 */
using System;

namespace BRIRIREX.FileIO.Interfaces
{
    public interface ITimestampedDatFileReader : IDatFileReader
    {
        String TimestampColumnName { get; }
        String CommentColumnName { get; }

        bool GetLastGoodReadTime( out double timestamp );
        bool GetNextDatalineTimestamp( out double timestamp );
        bool GetLastReadTimestamp( out double timestamp );
    }
}
