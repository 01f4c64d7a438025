/*
 * Loads a reference data file into a table of header names and comma-split rows, then scans the
 * file header for an INFO description entry. Only the description and the table are serialized,
 * since the type is opt-in and the raw header lines carry no JsonProperty.
 */
using System.Collections.Generic;
using System.Globalization;
using FileIO;
using Newtonsoft.Json;

namespace DilatometerOptionController.Records
{
    [JsonObject(MemberSerialization.OptIn)]
    class Reference
    {
        List<string> rawFileHeader = new List<string>();

        [JsonProperty("Description")]
        public string description = null;

        [JsonObject(MemberSerialization.OptIn)]
        public class DataTable
        {
            [JsonProperty("Data")]
            public List<List<string>> data = new List<List<string>>();

            [JsonProperty("Header")]
            public List<string> header = new List<string>();
        };


        [JsonProperty("Table")]
        public DataTable table = new DataTable();

        public static Reference Deserialize(string filePath)
        {
            var table = new Reference();

            var datFile = new DatFileReader(new MELSADEX.FileReader(filePath));
            datFile.ReadFile();
            table.table.header = datFile.GetDataHeaderItems();

            while (datFile.HasData())
            {
                var line = datFile.GetNextDataLine();
                table.table.data.Add(new List<string>(line.Split(',')));
            }

            table.rawFileHeader = datFile.GetFileHeader();

            foreach (var item in table.rawFileHeader)
            {
                if (!item.StartsWith("INFO,", true, CultureInfo.CurrentCulture))
                    continue;

                // Strips the five-character INFO, prefix, whose match ignores case, while the key
                // compared below is case-sensitive. For a line INFO,description:abc:def the pieces
                // are description, abc and def, so the description becomes abc and any text after
                // a second colon is dropped. A later matching line overwrites an earlier one.
                var data = item.Remove(0, 5);
                var items = new List<string>(data.Split(':'));
                if(items.Count < 2)
                    continue;

                switch (items[0])
                {
                    case "description":
                        table.description = items[1];
                        break;
                }
            }
            return table;
        }
    }
}
