/*
 * Maps the columns of comma-separated input lines to named slots and builds output rows from those
 * slots. InitRegister must run first. It reads an optional comment column from the file header
 * lines and, in pass-through mode, creates one slot per header column. It then merges the
 * configured slots and fixes each slot's input column index. Afterwards SetData loads one line
 * into the slots, GetValue and SetValue work by internal name, and GetHeader and GetData emit the
 * slots that have an out name, in the same order.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using MELSADEX.Interfaces;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MELSADEX
{

    public class RowRegister : IRowRegister, IRegister
    {
        /// <summary>
        /// Maps each internal name to its position in outputBuffer. When names repeat, the last
        /// position wins.
        /// </summary>
        private Dictionary<string, int> internalNameDict = new Dictionary<string, int>();
        /// <summary>
        /// Slot order here is the column order of GetHeader and GetData.
        /// </summary>
        private List<RowData> outputBuffer = new List<RowData>();

        private string[] headerItems;
        private string[] inputData;

        /// <summary>
        /// Zero-based index of the comment column, or -1 when the header names none.
        /// </summary>
        private int commentColumn = -1;

        /// <summary>
        /// InIndex stays -1 for a slot that takes no value from input lines.
        /// </summary>
        public class RowData
        {
            public RowData()
            {
                InIndex = -1;
            }

            [JsonProperty("name")]
            public string Name
            {
                get;
                set;
            }

            [JsonProperty("in")]
            public string InName
            {
                get;
                set;
            }

            public int InIndex
            {
                get;
                set;
            }

            [JsonProperty("out")]
            public string OutName
            {
                get;
                set;
            }

            [JsonProperty("init")]
            public string Value
            {
                get;
                set;
            }
        }
        
        public RowRegister()
        {

        }

        public void InitRegister(List<string> fileHeader, string header, JArray jsonCfg, bool initForPassthrough)
        {

            //  Is there a comment line requirement?
            foreach(string fileHeaderLine in fileHeader)
            {
                if(fileHeaderLine.ToUpper().Contains("DATATYPE,"))
                {
                    // "DATATYPE," is nine characters long. For "DataType,Comment,3" the rest
                    // upper-cased is "COMMENT,3", and Substring(8) yields "3", so commentColumn
                    // becomes 2.
                    string dataTypes = fileHeaderLine.Substring(9).ToUpper().Trim();

                    if(dataTypes.Contains("COMMENT,"))
                    {
                        // A non-numeric number here makes int.Parse throw out of InitRegister.
                        commentColumn = int.Parse(dataTypes.Substring(8)) - 1;
                    }
                }
            }

            //  Parse the CSV header
            headerItems = header.Split(',');

            // Maps an input column name to a column index. In pass-through mode the slot index is
            // stored, which matches the column index when outputBuffer starts empty, because slots
            // are added in header order.
            Dictionary<string, int> columnMap = new Dictionary<string, int>();


            //  If in Pass-through mode, geneate a register item for each column
            if (initForPassthrough == true)
            {
                int count = headerItems.Length;
                for(int i = 0; i < count; i++)
                {
                    string seedName = headerItems[i];
                    string registerItemName = GenerateName(seedName);
                    RowData tmpRowData = new RowData();
                    tmpRowData.InName = seedName;
                    tmpRowData.OutName = seedName;
                    tmpRowData.Name = registerItemName;
                    outputBuffer.Add(tmpRowData);

                    columnMap[tmpRowData.InName] = outputBuffer.Count - 1;
                }
            }

            //  Add any transformation settings
            int rowRegisterItemCount = jsonCfg.Count;
            for (int i = 0; i < rowRegisterItemCount; i++)
            {
                try
                {
                    RowData tmp = JsonConvert.DeserializeObject<RowData>(jsonCfg[i].ToString());

                    // A configured slot whose "in" matches a header column takes over that
                    // column's pass-through slot. It keeps the slot's position but brings its own
                    // name, out and init.
                    if ((initForPassthrough == true) && (tmp.InName != null) && (columnMap.ContainsKey(tmp.InName)))
                    {
                        //  Replace existing elements
                        outputBuffer[columnMap[tmp.InName]] = tmp;
                    }
                    else
                    {
                        //  Otherwise we have a totally new element (particularly for transform buffers)
                        outputBuffer.Add(tmp);

                        //  There is a small chance that there will be a naming collision 
                        //  if someone tries to register an "Out" element with the same name as an "In" element
                        if (tmp.InName != null)
                        {
                            int count = headerItems.Length;
                            // Scanning every column means a header name that repeats maps to its
                            // last occurrence.
                            for (int j = 0; j < count; j++)
                            {
                                if (headerItems[j] == tmp.InName)
                                {
                                    columnMap[tmp.InName] = j;
                                }
                            }
                        }
                    }

                }
                catch (Exception)
                {
                    // Any failure, including malformed JSON, becomes a RegisterException, and the
                    // original exception is dropped.
                    throw new RegisterException("Error while attempting to register row data items.");
                }

            }

            //  Create an alternate collection for fast lookup by the internal name
            int counter = outputBuffer.Count;
            for (int i = 0; i < counter; i++)
            {
                // Every slot needs a non-null Name here, or the dictionary throws.
                internalNameDict[outputBuffer[i].Name] = i;
            }

            //  Set up the quick-index lookup for "In" elements
            foreach (RowData dataElement in outputBuffer)
            {
                if (String.IsNullOrEmpty(dataElement.InName) == false)
                {
                    // An "in" naming no header column has no columnMap entry, so this lookup
                    // throws KeyNotFoundException.
                    dataElement.InIndex = columnMap[dataElement.InName];
                }
            }
        }

        public bool KeyExists(string key)
        {
            return internalNameDict.ContainsKey(key);
        }

        public void SetValue(string internalName, string value)
        {
            // Unknown names throw Command.KeyNotFoundException, here and in GetValue.
            if(internalNameDict.ContainsKey(internalName))
                outputBuffer[internalNameDict[internalName]].Value = value;
            else
                throw new Command.KeyNotFoundException("Row register key " + internalName + ", does not exist.");
        }

        public string GetValue(string internalName)
        {
            string retval = "";
            if(internalNameDict.ContainsKey(internalName))
                retval = outputBuffer[internalNameDict[internalName]].Value;
            else
                throw new Command.KeyNotFoundException("Row register key " + internalName + ", does not exist.");

            return retval;
        }

        /// <summary>
        /// Reads from the line last given to SetData. Returns an empty string when no comment
        /// column is set or the line has too few fields.
        /// </summary>
        public string GetComment()
        {
            string retval = "";

            if( (commentColumn != -1) && 
                (commentColumn < inputData.Length))
            {
                retval = inputData[commentColumn];
            }

            return retval;
        }

        public void SetData(string dataLine)
        {
            // The split ignores quoting, so a quoted field that contains a comma becomes two
            // fields. A slot whose column is beyond a short line keeps the value it had before.
            inputData = dataLine.Split(',');

            foreach(RowData dataElement in outputBuffer)
            {
                int regIdx = dataElement.InIndex;
                if( (regIdx >= 0) && 
                    (regIdx < inputData.Length))
                {
                    dataElement.Value = inputData[regIdx];
                }
            }


        }

        /// <summary>
        /// Items with a null or empty "out" are omitted, as in the header.
        /// </summary>
        public string GetData()
        {
            // A null Value adds nothing between the commas, because concatenating null yields an
            // empty string.
            bool firstIteration = true;
            string retval = "";
            foreach(RowData dataElement in outputBuffer)
            {
                if(dataElement.OutName != null)
                {
                    if(String.IsNullOrEmpty(dataElement.OutName) == false)
                    {
                        if(firstIteration == false)
                        {
                            retval += ",";
                        }
                        else
                        {
                            firstIteration = false;
                        }
                        
                        retval += dataElement.Value;
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Uses the same filter and order as GetData, so header columns line up with data columns.
        /// </summary>
        public string GetHeader()
        {
            bool firstIteration = true;
            string retval = "";

            foreach (RowData dataElement in outputBuffer)
            {
                if (String.IsNullOrEmpty(dataElement.OutName) == false)
                {
                    if (firstIteration == false)
                    {
                        retval += ",";
                    }
                    else
                    {
                        firstIteration = false;
                    }

                    retval += dataElement.OutName;
                }
            }

            return retval;
        }

        /// <summary>
        /// For example, "Flow Rate (l/min)" is lower-cased and cut at '(' to "flow rate ". Trimming
        /// and replacing spaces gives "_flow_rate". The regex then removes any remaining character
        /// outside letters, digits and underscore.
        /// </summary>
        private string GenerateName(string seedName)
        {
            string newRegItemName = seedName.ToLower();
            int idx = newRegItemName.IndexOf('(');
            if (idx >= 0)
            {
                newRegItemName = newRegItemName.Substring(0, idx);
            }
            newRegItemName = newRegItemName.Trim();
            newRegItemName = "_" + newRegItemName.Replace(" ", "_");

            Regex regex = new Regex("[^a-zA-Z0-9_]");
            newRegItemName = regex.Replace(newRegItemName, "");

            return newRegItemName;
        }
    }
}
