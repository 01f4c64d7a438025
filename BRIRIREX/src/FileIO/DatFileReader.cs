/*
 * Parses a sectioned text data file. Lines before a [Header] marker are ignored, lines between
 * [Header] and [Data] become the file header, the first line after [Data] is split into column
 * names, and every later line is queued as a raw data row. ReadFile consumes whatever lines the
 * IFileReader returns and keeps its section state between calls, so a later call appends new rows
 * where the previous one stopped. GetNextDataLine hands rows out in file order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIRIREX.FileIO.Interfaces;

namespace FileIO
{
    class DatFileReader : IDatFileReader
    {
        protected IFileReader reader;
        
        protected Queue<string> data = new Queue<string>();
        protected List<string> dataHeader = new List<string>();
        protected List<string> fileHeader = new List<string>();

        protected enum DatfileSection{fileHeader = 0, dataHeader = 1, data = 2, none = 3};

        /// <summary>
        /// Persists across ReadFile calls and only moves forward: none, then fileHeader, then
        /// dataHeader, then data.
        /// </summary>
        protected DatfileSection section = DatfileSection.none;

        public class NoDataException : Exception
        {
            public NoDataException() : base() { }
        }

        public DatFileReader(IFileReader _reader)
        {
            reader = _reader;
        }

        public virtual void ReadFile()
        {
            Queue<string> dataIn = reader.GetDataList();
            while (dataIn.Count > 0)
            {
                string dataLine = dataIn.Dequeue();
                // Empty lines are dropped in every section, so a blank line never counts as the
                // column header.
                if ((dataLine != null) && (dataLine != ""))
                {
                    switch(section)
                    {
                        case DatfileSection.none:
                            if(String.Equals(dataLine, "[Header]",StringComparison.OrdinalIgnoreCase))
                                section = DatfileSection.fileHeader;
                            break;
                        case DatfileSection.fileHeader:
                            if(String.Equals(dataLine, "[Data]",StringComparison.OrdinalIgnoreCase))
                                section = DatfileSection.dataHeader;
                            else
                                fileHeader.Add(dataLine);
                            break;
                        case DatfileSection.dataHeader:
                            // A quoted name containing a comma is split into pieces here and
                            // rejoined by the loop below. For example, Time,"Temp,C",Value gives
                            // three columns, and the middle one is Temp,C with its quotes removed.
                            string[] headerItems = dataLine.Split(new string[] { "," }, StringSplitOptions.None);
                            dataHeader = new List<string>();
                            for(int i=0; i<headerItems.Length; i++)
                            {
                                if((headerItems[i].Length > 0) && (headerItems[i][0] == '"') && (headerItems[i][headerItems[i].Length-1] != '"'))
                                {
                                        string item = headerItems[i];
                                        do
                                        {
                                            i++;
                                            item = item + "," + headerItems[i];
                                        }
                                        while(headerItems[i][headerItems[i].Length-1] != '"');
                                        dataHeader.Add(item.Replace("\"", "").Trim());
                                }
                                else
                                    dataHeader.Add(headerItems[i].Replace("\"", "").Trim());
                            }
                            // Only one line is taken as the column header; everything after it is
                            // data.
                            section = DatfileSection.data;
                            break;
                        case DatfileSection.data:
                            data.Enqueue(dataLine);
                            break;
                        default:
                            break;
                    }
                }
            }
         }

        public bool HasData()
        {
            return (data.Count > 0);
        }

        public virtual string GetNextDataLine()
        {
            try
            {
                return data.Dequeue();
            }
            catch (InvalidOperationException)
            {
                // An empty queue surfaces as NoDataException; callers can check HasData first to
                // avoid it.
                throw new NoDataException();
            }
        }

        public string GetDataHeader()
        {
            List<string> headerColumns = new List<string>();
            foreach(string s in dataHeader)
            {
                // Names containing a comma are quoted again, undoing the unquoting done while
                // parsing, so the joined line splits back into the same columns.
                if(s.Contains(","))
                    headerColumns.Add("\""+s+"\"");
                else
                    headerColumns.Add(s);
            }

            return String.Join(",", headerColumns.ToArray());
        }

        public List<string> GetDataHeaderItems()
        {
            // Returns the stored list itself, so changes made by callers affect this reader.
            return dataHeader;
        }

        public List<string> GetFileHeader()
        {
            return fileHeader;
        }
    }

}
