using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DilSlicer
{ 
    /// <summary>
    /// A class to write output to the output file the DilSlicer program generates.
    /// </summary>
    class OutputFileWriter : IOutputFileWriter
    {
        private readonly IFileWriter _myFileWriter;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="fw">dependency injection for the FileWriter.</param>
        public OutputFileWriter(IFileWriter fw)
        {
            _myFileWriter = fw;
        }

        /// <summary>
        /// A method for writing the standard data output file header.
        /// </summary>
        /// <param name="dataFileTitle">title of experiment, i.e. file title.</param>
        /// <param name="dataColumnNamesList">Names of data columns</param>
        public void WriteFileHeader(string dataFileTitle, List<string> dataColumnNamesList)
        {

            var sb = new StringBuilder();
            sb.AppendLine("[Header]");
            sb.AppendLine("TITLE, " + dataFileTitle);
            sb.AppendLine("DATATYPE,TIME,1");
            sb.AppendLine("DATATYPE,COMMENT,2");
            sb.AppendLine("[Data]");

            // This check comes before any write, so an empty or null list throws and the file is
            // left as it was.
            if (dataColumnNamesList == null || dataColumnNamesList.Count == 0)
            {
                throw new System.InvalidOperationException("Data Columns List is empty");
            }

            // Names are written in list order. They must line up with the fields of each data row.
            string headers = "";

            foreach( var columnName in dataColumnNamesList)
            {
                headers += columnName;

                if(columnName != dataColumnNamesList.Last())
                {
                    headers += ",";
                }
            }

            sb.AppendLine(headers);
            // Create starts the file afresh, while every other write appends. Call this first, and
            // only once, or earlier content is lost.
            _myFileWriter.WriteToFile(sb.ToString(), FileMode.Create);

        }

        /// <summary>
        /// Method to write the scan header in the output file.
        /// </summary>
        /// <param name="scanHeader">Scan Header information.</param>
        /// <param name="time">Time.</param>
        public void WriteScanHeader(Dictionary<string, string> scanHeader, double time)
        {
            var sb = new StringBuilder();
            // Every line of the block starts with the scan time so it falls in the time column.
            // For example, time 12.5 with {"Rate":"2"} gives "12.5,BEGIN:PARAMS", "12.5,Rate=2",
            // "12.5,END:PARAMS". An empty dictionary gives only the BEGIN and END lines.
            sb.AppendLine(time + ",BEGIN:PARAMS");

            // A null dictionary throws here, before anything is written.
            foreach (var d in scanHeader)
            {
                sb.AppendLine(time + "," + d.Key + "=" + d.Value);
            }

            sb.AppendLine(time + ",END:PARAMS");

            _myFileWriter.WriteToFile(sb.ToString(), FileMode.Append);
        }

        /// <summary>
        /// Method to write data output to the output file.
        /// </summary>
        /// <param name="outString">Data output string to be written to the file.</param>
        public void WriteOutputDataToFile(string outString)
        {
            _myFileWriter.WriteToFile(outString, FileMode.Append);
        }
    }
}
