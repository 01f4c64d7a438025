/*
 * Standard reference table in JSON: a description plus a table of string rows and a header.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DilGui.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class StdRefTableContainer : BaseContainer
    {
        [JsonObject(MemberSerialization.OptIn)]
        public class DataTable
        {
            /// <summary>
            /// Each inner list is one row of cell strings; both lists start empty so a new
            /// container serializes an empty table.
            /// </summary>
            [JsonProperty("Data")]
            public List<List<string>> data = new List<List<string>>();

            [JsonProperty("Header")]
            public List<string> header = new List<string>();
        }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("Table")]
        public DataTable Table = new DataTable();

        public string NameAndPropString
        {
            get
            {
                string result = "";
                // Shows the description, and the "<None>" placeholder is shown as it stands.
                result = (Description == "<None>") ? "<None>" : Description;
                return result;
            }
        }
    }
}
