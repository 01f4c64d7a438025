/*
 * Maps the comma-separated columns of an input row onto an ordered list of named values and writes
 * them back out as a row. InitRegister reads the header and JSON config once: it may add one
 * passthrough item per header column, lets config rows replace those by input column name, then
 * indexes every item by name and links each to its header position. After that, SetData copies a
 * data line into the linked items, GetValue and SetValue work by name, and GetHeader and GetData
 * emit items that have an output name, in buffer order.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using MELSADEX.Interfaces;
using System.Text.RegularExpressions;
using MELSADEX.Command;

namespace MELSADEX
{
    public class RowRegister : IRowRegister
    {
        public class RowData
        {
            public RowData()
            {
                // -1 marks an item tied to no input column, so SetData never overwrites its value.
                InIndex = -1;
            }
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("in")]
            public string InName { get; set; }
            public int InIndex { get; set; }
            [JsonProperty("out")]
            public string OutName { get; set; }
            [JsonProperty("init")]
            public string Value { get; set; }
        }

        /// <summary>
        /// Maps each item's name to its position in outputBuffer; filled from the buffer at the end
        /// of InitRegister.
        /// </summary>
        private Dictionary<string, int> internalNameDict = new Dictionary<string, int>();
        /// <summary>
        /// The order of this list fixes the column order of GetHeader and GetData.
        /// </summary>
        private List<RowData> outputBuffer = new List<RowData>();
        private string[] headerItems;
        private string[] inputData;

        public void InitRegister(string header, JArray jsonCfg, bool initForPassthrough)
        {
            headerItems = header.Split(',');
            // Values are header column positions. passSlots holds the buffer positions of
            // passthrough items that a config entry may still replace.
            Dictionary<string, int> inNameDict = new Dictionary<string, int>();
            Dictionary<string, int> passSlots = new Dictionary<string, int>();
            if (initForPassthrough)
            {
                int numheader = headerItems.Length;
                for (int j = 0; j < numheader; j++)
                {
                    string headeritem = headerItems[j];
                    // Example: the header "Speed (km/h)" gives the name "_speed".
                    string genName = GenerateName(headeritem);
                    RowData pass = new RowData() { InName = headeritem, OutName = headeritem, Name = genName };
                    outputBuffer.Add(pass);
                    inNameDict[pass.InName] = j;
                    passSlots[pass.InName] = outputBuffer.Count - 1;
                }
            }

            for (int i = 0; i < jsonCfg.Count; i++)
            {
                try
                {
                    RowData rowItem = JsonConvert.DeserializeObject<RowData>(jsonCfg[i].ToString());
                    // A config row naming a passthrough column takes over that column's slot and
                    // position; removing the slot means a second row with the same input name is
                    // appended instead.
                    if ((rowItem.InName != null) && passSlots.ContainsKey(rowItem.InName))
                    {
                        outputBuffer[passSlots[rowItem.InName]] = rowItem;
                        passSlots.Remove(rowItem.InName);
                    }
                    else
                    {
                        outputBuffer.Add(rowItem);
                        if (rowItem.InName != null)
                        {
                            int numheader = headerItems.Length;
                            // If the header repeats a name, the last matching column wins.
                            for (int j = 0; j < numheader; j++)
                            {
                                if (headerItems[j] == rowItem.InName)
                                {
                                    inNameDict[rowItem.InName] = j;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A failure on any row, such as a non-object element, aborts the load; items
                    // already added stay in the buffer.
                    throw new RegisterException("Error while attempting to register row data items.");
                }
            }
            // Items sharing a name leave the dictionary pointing at the last of them; a null name
            // makes the indexer throw ArgumentNullException.
            for (int i = 0; i < outputBuffer.Count; i++)
            {
                internalNameDict[outputBuffer[i].Name] = i;
            }
            foreach (RowData item in outputBuffer)
            {
                // An input name found in no header column has no entry, so this lookup throws
                // KeyNotFoundException outside the try above.
                if (!String.IsNullOrEmpty(item.InName)) item.InIndex = inNameDict[item.InName];
            }
        }

        #region IRegister
        public bool KeyExists(string key)
        {
            return internalNameDict.ContainsKey(key);
        }

        /// <summary>
        /// Unknown names throw the KeyNotFoundException from MELSADEX.Command, not the
        /// System.Collections.Generic one.
        /// </summary>
        public void SetValue(string internalName, string value)
        {
            if (internalNameDict.ContainsKey(internalName))
            {
                outputBuffer[internalNameDict[internalName]].Value = value;
            }
            else
            {
                throw new MELSADEX.Command.KeyNotFoundException("Row register key " + internalName + ", does not exist.");
            }
        }

        public string GetValue(string internalName)
        {
            string value = "";
            if (internalNameDict.ContainsKey(internalName))
            {
                value = outputBuffer[internalNameDict[internalName]].Value;
            }
            else
            {
                throw new MELSADEX.Command.KeyNotFoundException("Row register key " + internalName + ", does not exist.");
            }
            return value;
        }

        /// <summary>
        /// Fields are matched by position only; an item whose column lies beyond this line keeps
        /// its previous value. Example: InIndex 3 on the line "a,b" leaves the value unchanged.
        /// </summary>
        public void SetData(string dataLine)
        {
            inputData = dataLine.Split(',');
            foreach (RowData item in outputBuffer)
            {
                int index = item.InIndex;
                if (index >= 0 && index < inputData.Length)
                {
                    item.Value = inputData[index];
                }
            }
        }

        /// <summary>
        /// Items with a null or empty OutName are left out, as in the header.
        /// Example: outs "a", "", "b" with values 1, x, 2 give "1,2".
        /// </summary>
        public string GetData()
        {
            bool firstone = true;
            string outstring = "";
            foreach (RowData item in outputBuffer)
            {
                if (item.OutName != null)
                {
                    if (!String.IsNullOrEmpty(item.OutName))
                    {
                        if (!firstone)
                        {
                            outstring += ",";
                        }
                        else
                        {
                            firstone = false;
                        }
                        // A null Value adds nothing, leaving an empty field between the commas.
                        outstring += item.Value;
                    }
                }
            }
            return outstring;
        }

        /// <summary>
        /// Uses the same non-empty OutName filter as GetData, so header and data columns line up.
        /// </summary>
        public string GetHeader()
        {
            bool firstone = true;
            string outstring = "";
            foreach (RowData item in outputBuffer)
            {
                if (!String.IsNullOrEmpty(item.OutName))
                {
                    if (!firstone)
                    {
                        outstring += ",";
                    }
                    else
                    {
                        firstone = false;
                    }
                    outstring += item.OutName;
                }
            }
            return outstring;
        }
        #endregion

        /// <summary>
        /// Lower-cases, cuts at the first '(', turns spaces into underscores and keeps only
        /// letters, digits and underscores; "%%" gives "_", and "Speed (a)" and "Speed (b)" share
        /// "_speed".
        /// </summary>
        private string GenerateName(string seedName)
        {
            string shortername = seedName.ToLower();
            int openParen = shortername.IndexOf('(');
            if (openParen >= 0)
            {
                shortername = shortername.Substring(0, openParen);
            }
            shortername = shortername.Trim();
            shortername = "_" + shortername.Replace(" ", "_");
            Regex rgx = new Regex("[^a-zA-Z0-9_]");
            shortername = rgx.Replace(shortername, "");
            return (shortername);
        }
    }
}
