/*
 * Parses a sectioned text file into file header lines, a list of column names and a queue of raw
 * data lines, stepping a state machine over the lines the injected reader returns. Lines before
 * "[Header]" are dropped, lines up to "[Data]" become the file header, the first line after
 * "[Data]" is split into column names, and each later line is queued unchanged. ReadFile must run
 * before the getters. GetNextDataLine then consumes the queue, HasData reports whether any line is
 * left, and GetDataHeader rebuilds the column line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIRIREX.FileIO.Interfaces;

namespace FileIO
{
    class DatFileReader : BRIRIREX.FileIO.Interfaces.IDatFileReader
    {
        public class NoDataException : Exception
        {
            public NoDataException()
                : base()
            { }
        }

        protected enum DatfileSection { fileHeader, dataHeader, data, none };

        protected BRIRIREX.FileIO.Interfaces.IFileReader reader;

        protected Queue<string> data = new Queue<string>();
        protected List<string> dataHeader = new List<string>();
        protected List<string> fileHeader = new List<string>();
        /// <summary>
        /// This is kept between calls, so a second ReadFile resumes in the section the first one
        /// ended in; once the column line has been read, every later line goes to data.
        /// </summary>
        protected DatfileSection section = DatfileSection.none;

        public DatFileReader( IFileReader _reader)
        {
            reader = _reader;
        }

        public virtual void ReadFile()
        {
            Queue<string> readData = reader.GetDataList();
            
            while (readData.Count > 0)
            {
                string line = readData.Dequeue();
            
                // Blank lines are skipped in every section, so a blank line is never taken as the
                // column line.
                if (line == null || line == "")
                {
                    continue;
                }
                switch (section)
                {
                    case DatfileSection.none:
                        if (String.Equals(line, "[Header]", StringComparison.OrdinalIgnoreCase))
                        {
                            section = DatfileSection.fileHeader;
                        }
                        break;
                    case DatfileSection.fileHeader:
                        if (String.Equals(line, "[Data]", StringComparison.OrdinalIgnoreCase))
                        {
                            section = DatfileSection.dataHeader;
                            break;
                        }
                        fileHeader.Add(line);
                        break;
                    case DatfileSection.dataHeader:
                        // Splitting ignores quotes, so the loop below rejoins quoted names:
                        // "a,b",c splits into "a and b" and c, and these become the names a,b and
                        // c.
                        string[] headerItems = line.Split(new string[] { "," }, StringSplitOptions.None);
                        dataHeader = new List<string>();
                        for (int i = 0; i < headerItems.Length; i++)
                        {
                            //if the item begins with a quote and doesn't end with one, keep adding strings until we find the close quote
                            if (headerItems[i].Length > 0 && headerItems[i][0] == '"' && headerItems[i][(headerItems[i].Length - 1)] != '"')
                            {
                                string quoteItem = headerItems[i];
                                do
                                {
                                    i++;
                                    quoteItem = quoteItem + "," + headerItems[i];
                                }
                                while (headerItems[i][(headerItems[i].Length - 1)] != '"');
                                // Every quote is removed, not only the outer pair, and the joined
                                // name is trimmed.
                                dataHeader.Add(quoteItem.Replace("\"", "").Trim());
                            }
                            else
                            {
                                dataHeader.Add(headerItems[i].Replace("\"", "").Trim());
                            }
                        }
                        section = DatfileSection.data;
                        break;
                    case DatfileSection.data:
                        data.Enqueue(line);
                        break;
                }
            }
            
        }

        public bool HasData()
        {
            return (data.Count > 0);
        }

        /// <summary>
        /// The queue's InvalidOperationException on an empty queue is turned into NoDataException;
        /// callers can check HasData first to avoid it.
        /// </summary>
        public virtual string GetNextDataLine()
        {
            try
            {
                return data.Dequeue();
            }
            catch (InvalidOperationException)
            {
                throw new NoDataException();
            }
        }

        /// <summary>
        /// Names containing a comma are quoted again, so the names a,b and c give "a,b",c. Other
        /// names are written bare.
        /// </summary>
        public string GetDataHeader()
        {
            List<string> quotedDataHeader = new List<string>();
            foreach (string s in dataHeader)
            {
                if (s.Contains(","))
                {
                    quotedDataHeader.Add("\"" + s + "\"");
                }
                else
                {
                    quotedDataHeader.Add(s);
                }
            }
            return String.Join(",", quotedDataHeader.ToArray());
        }

        /// <summary>
        /// This returns the live list, so changes made by the caller show up in later GetDataHeader
        /// results.
        /// </summary>
        public List<string> GetDataHeaderItems()
        {
            return dataHeader;
        }

        public List<string> GetFileHeader()
        {
            return fileHeader;
        }

    }
}
