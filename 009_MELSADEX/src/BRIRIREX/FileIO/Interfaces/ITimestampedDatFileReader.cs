using System;
using System.Linq;

namespace BRIRIREX.FileIO.Interfaces
{
	/// <summary>
	/// Reader interface which provides timestamp read from the last read file.
	/// </summary>
	public interface ITimestampedDatFileReader : IDatFileReader
	{
        /// <summary>
        /// Gets the timstamp of the last data item read. The data itmes may be located in a buffer, lines which have been read
        /// but not delivered yet.
        /// </summary>
        /// <returns>true, or false if timestamp not available</returns>
        /// <param name="timestamp">Timestamp.</param>
        bool GetLastGoodReadTime(out double timestamp);

        /// <summary>
        /// Returns the timestamp of the next available data item, or null if there aren't further
        /// timestamped data items.
        /// </summary>
        /// <returns>true, or false if timestamp not available</returns>
        /// <param name="timestamp">Timestamp.</param>
        bool GetNextDatalineTimestamp(out double timestamp);

        /// <summary>
        /// The column name for timestamped dat file timestamps. 
        /// </summary>
        /// <value>Timestamp column name</value>
        String TimestampColumnName {get;}

        /// <summary>
        /// The column name for timestamped dat file comments. 
        /// </summary>
        /// <value>Timestamp column name</value>
        String CommentColumnName {get;}
	}

}
