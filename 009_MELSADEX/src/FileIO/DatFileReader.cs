using System;
using System.Collections.Generic;
using BRIRIREX.FileIO.Interfaces;

namespace FileIO
{
    /// <summary>
    /// Reads and parses data in a .dat file.
    /// </summary>
    class DatFileReader : IDatFileReader
    {
        /// <summary>
        /// Thrown by GetNextDataLine when no data lines remain.
        /// </summary>
        public class NoDataException : Exception { }
        
        /// <summary>
        /// Construct a Datfile reader.
        /// </summary>
        /// <param name="_reader">The FileReader to read the file from.</param>
        public DatFileReader(IFileReader _reader)
        {
            reader = _reader;
        }
        /// <summary>
        /// Read .dat file into memory.
        /// </summary>
        public virtual void ReadFile()
        {
            // The section state is a field, so a second call continues in whatever section the
            // first call ended in.
            Queue<string> datafile = reader.GetDataList();
            while (datafile.Count > 0)
            {
                string line = datafile.Dequeue();
                // Blank lines are skipped in every section, so they never reach the header lists
                // or the data.
                if (line == "")
                {
                    continue;
                }
                // Sections only move forward: none, then fileHeader, then dataHeader, then data.
                switch (section)
                {
                    case DatfileSection.none:
                        // Lines before [Header] are discarded. The marker is matched
                        // case-insensitively but with no tolerance for surrounding spaces.
                        if (string.Equals(line,"[Header]",StringComparison.OrdinalIgnoreCase))
                        {
                            section = DatfileSection.fileHeader;
                        }
                        break;
                    case DatfileSection.fileHeader:
                        if (string.Equals(line,"[Data]",StringComparison.OrdinalIgnoreCase))
                        {
                            section = DatfileSection.dataHeader;
                        }
                        else
                        {
                            fileHeader.Add(line);
                        }
                        break;
                    case DatfileSection.dataHeader:
                    {
                        // The first nonblank line after [Data] is the column header. It is split
                        // on every comma with empty items kept, so "a,,b" gives three items.
                        // Quotes are not handled.
                        string[] header = line.Split(new string[] {","}, StringSplitOptions.None);
                        dataHeader = new List<string>(header);
                        section = DatfileSection.data;
                        break;
                    }
                    case DatfileSection.data:
                    { 
                        // Every later nonblank line is data, including any further [Header] or
                        // [Data] lines.
                        data.Enqueue(line);
                        break;
                    }
                }
                
            }
        }
        /// <summary>
        /// Check whether there are data lines left to read.
        /// </summary>
        /// <returns>True if data lines remain.</returns>
        public bool HasData()
        {
            return data.Count > 0;    
        }
        /// <summary>
        /// Get the next data line from the file.
        /// </summary>
        /// <returns>The string including the next data line.</returns>
        public string GetNextDataLine()
        {
            string ret;
            try
            {
                ret = data.Dequeue();
            }
            catch (InvalidOperationException)
            {
                throw new NoDataException();
            }
            return ret;
        }
        /// <summary>
        /// The data header line of the data file.
        /// </summary>
        /// <returns>The data header string.</returns>
        public string GetDataHeader()
        {
            // Rejoins the items with commas, so the header text matches the line as read.
            return string.Join(",",dataHeader.ToArray());    
        }
        /// <summary>
        /// The data header items as a list of strings..
        /// </summary>
        /// <returns>The data header as a list of strings.</returns>
        public List<string> GetDataHeaderItems()
        {
            // Returns the reader's own list, so a caller's changes alter the reader's header.
            return dataHeader;
        }
        /// <summary>
        /// The file header lines as a list of strings.
        /// </summary>
        /// <returns>The file header as a list of strings.</returns>
        public List<string> GetFileHeader()
        {
            return fileHeader;
        }
        protected List<string>    fileHeader = new List<string>();
        protected List<string>    dataHeader = new List<string>();
        protected Queue<string>   data = new Queue<string>();
        protected DatfileSection  section = DatfileSection.none;
        protected IFileReader     reader;
        protected enum DatfileSection
        {
            fileHeader,
            dataHeader,
            data,
            none
        }
    }
}
