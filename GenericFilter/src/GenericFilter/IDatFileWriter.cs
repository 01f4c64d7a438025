/*
 * Declares a dat-file writer with a file header and a data header; RecordDataLine takes one line
 * at a time and WriteData is called to write them.
 */
using System.Collections.Generic;
using GenericFilter.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GenericFilter
{
    public interface IDatFileWriter
    {
        List<string> FileHeader { get; set; }
        string DataHeader { get; set; }

        void RecordDataLine(string dataLine);
        void WriteData();
    }
}
