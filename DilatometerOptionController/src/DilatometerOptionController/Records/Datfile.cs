/*
 * Holds a table of string cells with a column header and writes it through an IDatFileWriter as
 * comma-joined lines.
 */
using System.Collections.Generic;
using DilCapture;
using BRIRIREX.FileIO.Interfaces;
using System.Windows;
using System;

namespace DilatometerOptionController.Records {
    internal sealed class Datfile {

        public class DataTable {
            public List<List<string>> data = new List<List<string>>();
            public List<string> header = new List<string>();
        }

        private List<string> rawFileHeader = new List<string>();
        public DataTable table = new DataTable();

        public void Serialize(IDatFileWriter fileWriter) {
            // Headers are set before data lines are recorded, and WriteData is called last.
            fileWriter.FileHeader = ConstructFileHeader();
            fileWriter.DataHeader = String.Join(",",table.header);

            foreach(var line in table.data) {
                fileWriter.RecordDataLine(String.Join(",",line));
            }
            fileWriter.WriteData();
        }

        
        private List<string> ConstructFileHeader() {
            var header = new List<string>();

            // The file header is always this one fixed line.
            header.Add("DATATYPE,TIME,1");
            
            return header;
        }
    }
}
