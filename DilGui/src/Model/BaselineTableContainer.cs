/*
 * Maps a baseline table's JSON (a header plus rows of string cells, with type, angle, field,
 * temperature, sample length and linked IDs) onto one object. NameAndPropString turns that data
 * into a single display label. It reads the range ends from the table's first column and adds the
 * fixed condition that matches the table type.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using DilGui.Model.DataContainers;


namespace DilGui.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BaselineTableContainer : BaseContainer
    {
        #region JSON Data Members
        /// <summary>
        /// Created with the object, so a freshly constructed container has an empty table rather
        /// than a null one.
        /// </summary>
        [JsonProperty("Data")]
        public DataTable Table = new DataTable();

        [JsonProperty("Table Name")]
        public string TableName { get; set; }

        [JsonProperty("Type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public BaselineTableType BaselineTableType { get; set; }

        [JsonProperty("Angle")]
        public double Angle { get; set; }

        [JsonProperty("Field")]
        public double Field { get; set; }

        [JsonProperty("Sample Length")]
        public double SampleLength { get; set; }

        [JsonProperty("Project ID")]
        public String ProjectPath { get; set; }

        [JsonProperty("Standard Reference Data ID")]
        public String StandardReferencePath { get; set; }

        [JsonProperty("Temperature")]
        public double Temperature { get; set; }

        [JsonProperty("Region IDs")]
        public String[] measurementRegionID { get; set; }
        #endregion

        #region Consturctors
        public BaselineTableContainer()
            : base()
        {
        }
        #endregion

        #region Local Classes
        /// <summary>
        /// Every cell is held as a string, row by row. Numeric meaning is applied only by the code
        /// that reads the cells.
        /// </summary>
        public class DataTable
        {
            [JsonProperty("Data")]
            public List<List<string>> data = new List<List<string>>();

            [JsonProperty("Header")]
            public List<string> header = new List<string>();
        }
        #endregion

        public String NameAndPropString
        {
            get
            {
                // Left empty when BaselineTableType matches neither case below, so such tables get
                // an empty label.
                String name = "";

                // The "<None>" entry is returned unchanged, without parsing any table data.
                if (TableName == "<None>")
                {
                    name = TableName;
                    return name;
                }

                double minTemp;
                double maxTemp;
                // The range ends come from column 0 of the first and last rows, so they are the
                // true minimum and maximum only when the rows are sorted. Any exception here, such
                // as an empty table (index out of range) or a non-numeric cell (format error),
                // produces the fallback label instead.
                try
                {
                    minTemp = Convert.ToDouble(Table.data[0][0]);
                    maxTemp = Convert.ToDouble(Table.data[Table.data.Count - 1][0]);
                }
                catch (Exception)
                {
                    name = TableName + " (Table has invalid Min or Max entries)";
                    return name;
                }

                switch (BaselineTableType)
                {
                    // Thermal expansion sweeps temperature at a fixed field. For example, rows
                    // from "2" to "300" with Field 1000 give "Name (2 K to 300 K, at 1000 Oe)",
                    // with the numbers as NumToStr formats them.
                    case BaselineTableType.ThermalExpansion:
                        name = TableName +
                                                    " (" + NumToStr(minTemp) + " K to " + NumToStr(maxTemp) + " K" +
                                                    ", at " + NumToStr(Field) + " Oe)";
                        break;
                    // Magnetostriction sweeps field at a fixed temperature, so the same
                    // first-column values are labelled in Oe and the fixed value in K.
                    case BaselineTableType.Magnetostriction:
                        name = TableName +
                                                    " (" + NumToStr(minTemp) + " Oe to " + NumToStr(maxTemp) + " Oe" +
                                                    ", at " + NumToStr(Temperature) + " K)";
                        break;
                }

                return name;
            }
        }
    }
}
