/*
 * Holds one baseline: a table of string cells with a column header, plus the sample length, angle,
 * field or temperature, reference and table ids, and region ids. Serialize hands the table to an
 * IDatFileWriter, with the parameters encoded as "INFO,key:value" header lines. Deserialize reads
 * such a file back, fills the table and parses those same INFO keys into the properties. Validate
 * reports problems as a list of DOCError values instead of throwing. The JSON attributes describe
 * a separate JSON form of the same members.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using BRIRIREX;
using BRIRIREX.FileIO.Interfaces;
using FileIO;
using MELSADEX;

using System.Linq;
using System.IO;
using System.Resources;

namespace DilatometerOptionController.Records
{
    /// <summary>
    /// Opt-in serialization means only members marked JsonProperty reach JSON, so rawFileHeader
    /// never does.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    internal sealed class Baseline
    {
        #region Properties

        [JsonProperty("Sample Length")]
        public double sampleLength { get; set; }
        [JsonProperty("Angle")]
        public double angle { get; set; }
        [JsonProperty("Field")]
        public double field { get; set; }
        [JsonProperty("ID")]
        public string ID { get; set; }
        [JsonProperty("Project ID")]
        public string projectID { get; set; }
        [JsonProperty("Standard Reference Data ID")]
        public string standardReferenceID { get; set; }
        [JsonProperty("Table Name")]
        public string tableID { get; set; }
        [JsonProperty("Temperature")]
        public double temperature { get; set; }
        [JsonProperty("Region IDs")]
        public string[] measureRegionIds { get; set; }

        /// <summary>
        /// The enum is written to JSON by name rather than by number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("Type")]
        public BaselineType type;

        /// <summary>
        /// The table starts non-null so Deserialize can add rows to it directly.
        /// </summary>
        [JsonProperty("Data")]
        public DataTable table = new DataTable();

        /// <summary>
        /// Raw list of the baseline's file header.  Contains header entries other than the INFO,parameterName:parameterValue format
        /// entries.
        /// </summary>
        List<string> rawFileHeader = new List<string>();

        #endregion // Properties

        /// <summary>
        /// Strings start empty, not null, which is what Validate's tableID check compares against;
        /// the region ids start as an empty list (an imported table has none), so Serialize can join them.
        /// </summary>
        public Baseline()
        {
            ID = "";
            projectID = "";
            standardReferenceID = "";
            tableID = "";
            measureRegionIds = new string[0];
            // With ThermalExpansion as the default type, ConstructFileHeader writes field rather
            // than temperature unless the type is changed.
            type = BaselineType.ThermalExpansion;
        }


        #region File I/O

        /// <summary>
        /// Validate that the baseline has all of the necessary information and types of information.  Returns DOC 
        /// errors regarding possible data inconsistencies.
        /// </summary>
        public List<DOCError> Validate()
        {
            // Every check adds to this list and none returns early, so one call reports all
            // problems; an empty list means every check passed.
            var errors = new List<DOCError>();

            if (tableID == "")
            {
                errors.Add(new DOCError(String.Concat("Baseline table '", ID,
                    "' is invalid. Table must have specify tableID."), DOCError.ErrorSeverity.Fatal));
            }

            // Check to make sure that at least some data is defined.

            if (table == null)
            {
                errors.Add(new DOCError(String.Concat("Baseline table '", ID,
                    "' is invalid. Table has no data defined."), DOCError.ErrorSeverity.Fatal));
            }
            else
            {
                // A missing header and a header with fewer than two columns are separate Fatal
                // errors; a header with exactly two columns passes.
                if (table.header == null)
                {
                    errors.Add(new DOCError(String.Concat("Baseline table '", ID,
                        "' is invalid. Table has no data header defined."), DOCError.ErrorSeverity.Fatal));
                }
                else if (table.header.Count < 2)
                {
                    errors.Add(new DOCError(String.Concat("Baseline table '", ID,
                        "' is invalid. Table data header must define at least two columns."), DOCError.ErrorSeverity.Fatal));
                }

                if (table.data == null || table.data.Count == 0)
                {
                    errors.Add(new DOCError(String.Concat("Baseline table '", ID,
                        "' is invalid. Table has no data."), DOCError.ErrorSeverity.Fatal));
                }
                else
                {
                    // Check to make sure that the data is consistent.

                    for (int i = 0; i < table.data.Count; i++)
                    {
                        // With no header there is nothing to compare rows against, and that case
                        // is already reported above.
                        if (table.header == null)
                            break;
                        // Rows are numbered from 0: with a three-column header, a second row
                        // holding two cells is reported as "Data row 1".
                        if (table.data[i].Count != table.header.Count)
                        {
                            errors.Add(new DOCError(String.Concat("Baseline table '", ID,
                                "' is invalid. Data row ", i, " count doesn't match header count."), DOCError.ErrorSeverity.Fatal));
                        }
                    }
                }
            }

            // Check that there is a standard reference.
            if (standardReferenceID == null)
            {
                // This and the sample length check are Conditional, unlike the Fatal table errors
                // above.
                errors.Add(new DOCError("No standard reference defined.", DOCError.ErrorSeverity.Conditional));
            }

            if (sampleLength <= 0)
            {
                errors.Add(new DOCError("Sample length should have a positive, non-zero value.",
                    DOCError.ErrorSeverity.Conditional));
            }

            return errors;
        }


        /// <summary>
        /// Write the baseline through the given data file writer.
        /// </summary>
        public void Serialize(IDatFileWriter fileWriter)
        {
            // The file header and data header are handed over before the rows, and WriteData is
            // called last, once the writer holds everything.
            fileWriter.FileHeader = ConstructFileHeader();
            // Cells and header names are joined with bare commas, matching the comma split
            // Deserialize applies to each data line.
            fileWriter.DataHeader = String.Join(",", table.header);
            foreach (var line in table.data)
            {
                fileWriter.RecordDataLine(String.Join(",", line));
            }
            fileWriter.WriteData();
        }


        private List<string> ConstructFileHeader()
        {
            var headerList = new List<string>();

            var headerDictionary = new Dictionary<string, string>();
            headerDictionary["type"] = type.ToString();
            // The invariant culture keeps "2.5" from becoming "2,5" and matches the invariant
            // Double.Parse calls in Deserialize.
            headerDictionary["sampleLength"] = sampleLength.ToString(System.Globalization.CultureInfo.InvariantCulture);
            headerDictionary["angle"] = angle.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Only one of field and temperature is written, chosen by type; Deserialize simply
            // leaves the other at its current value.
            if (type == BaselineType.ThermalExpansion)
                headerDictionary["field"] = field.ToString(System.Globalization.CultureInfo.InvariantCulture);
            else
                headerDictionary["temperature"] = temperature.ToString(System.Globalization.CultureInfo.InvariantCulture);
            headerDictionary["standardReferenceID"] = standardReferenceID;
            headerDictionary["tableID"] = tableID;
            // A null measureRegionIds is written as an empty list. The commas survive because
            // Deserialize splits each INFO line on ':' first.
            headerDictionary["regionIDs"] = String.Join(",", measureRegionIds ?? new string[0]);

            // These two fixed lines carry keys that Deserialize does not match, so they fall to
            // its default case and are ignored.
            headerList.Add("INFO,Output_Data_Interpolation:0");
            headerList.Add("INFO,Input_Data_Interpolation:0");
            // Each pair becomes one line, for example "INFO,sampleLength:2.5" or
            // "INFO,regionIDs:r1,r2".
            headerList.AddRange(headerDictionary.Select(kv => "INFO," + kv.Key + ":" + kv.Value));

            return headerList;
        }


        /// <summary>
        /// Read the baseline's data from a file
        /// </summary>
        public void Deserialize(string filePath)
        {
            var reader = new DatFileReader(new FileReader(filePath, long.MaxValue));
            reader.ReadFile();

            // parse out the header
            table.header = reader.GetDataHeaderItems();
            while (reader.HasData())
            {
                string dataLine = reader.GetNextDataLine();
                table.data.Add(new List<string>(dataLine.Split(',')));
            }

            // Store away these lines, since some of these values will be needed later, like the 
            // project serial number.

            rawFileHeader = reader.GetFileHeader();
            foreach (string s in rawFileHeader)
            {
                // The prefix match ignores case, but the keys in the switch below are matched
                // exactly.
                if (s.StartsWith("INFO,", true, null))
                {
                    // This drops the five characters of "INFO,", so "INFO,angle:90" leaves
                    // "angle:90".
                    string info = s.Remove(0, 5);
                    // The key comes before the first ':' and the value is the piece after it.
                    // "regionIDs:r1,r2" splits into "regionIDs" and "r1,r2", and anything after a
                    // second ':' is not read.
                    List<string> sList = new List<string>(info.Split(':'));
                    // A line without ':' has no value and is skipped.
                    if (sList.Count < 2)
                        continue;

                    // Switch on the first member, as its key, to determine what the remaining members are.
                    switch (sList[0])
                    {
                        case "type":
                            // The enum name is parsed ignoring case. When parsing fails,
                            // Enum.TryParse sets type to the enum's default value.
                            Enum.TryParse(sList[1], true, out type);
                            break;
                        case "tableID":
                            tableID = sList[1];
                            break;
                        case "field":
                            // Double.Parse throws FormatException on a non-numeric value, ending
                            // the read partway through the header.
                            field = Double.Parse(sList[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "temperature":
                            temperature = Double.Parse(sList[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "angle":
                            angle = Double.Parse(sList[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "standardReferenceID":
                            standardReferenceID = sList[1];
                            break;
                        case "sampleLength":
                            sampleLength = Double.Parse(sList[1], System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "regionIDs":
                            // An empty value splits into one empty string, so "regionIDs:" yields
                            // a one-element array rather than an empty one.
                            measureRegionIds = sList[1].Split(',');
                            break;
                        default:
                            break;
                    }
                }
            }

        }
        #endregion // File I/O


        /// <summary>
        /// Rows of string cells under a list of column names; Validate expects every row to have as
        /// many cells as the header has names.
        /// </summary>
        public class DataTable
        {
            [JsonProperty("Data")]
            public List<List<string> > data = new List<List<string> >();
            [JsonProperty("Header")]
            public List<string> header = new List<string>();

        }

    }
}
