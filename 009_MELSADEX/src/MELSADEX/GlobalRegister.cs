/*
 * Stores named global values from a JSON array of rows, each optionally reachable through an input
 * alias as well. InitRegister must run first: it maps each name to its row and each alias to a
 * name, so SetInValue resolves the alias and writes into the same row object that GetValue reads.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using MELSADEX.Interfaces;

namespace MELSADEX
{
    public class GlobalRegister : IGlobalRegister
    {
        public class RowData
        {
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("in")]
            public string InName { get; set; }
            [JsonProperty("init")]
            public string Value { get; set; }

        }

        private Dictionary<string, RowData> dataStore = new Dictionary<string, RowData>();
        private Dictionary<string, string> inNameDict = new Dictionary<string, string>();

        public void InitRegister(JArray jsonCfg)
        {
            for (int i = 0; i < jsonCfg.Count; i++)
            {
                try
                {
                    RowData rowItem = JsonConvert.DeserializeObject<RowData>(jsonCfg[i].ToString());
                    if (!String.IsNullOrEmpty(rowItem.Name))
                    {
                        // Assigning by indexer lets a later row with the same name replace an
                        // earlier one instead of throwing.
                        dataStore[rowItem.Name] = rowItem;
                        if (!String.IsNullOrEmpty(rowItem.InName))
                        {
                            inNameDict[rowItem.InName] = rowItem.Name;
                        }
                    }
                }
                catch (Exception)
                {
                    // A failure on any element, such as one that is not a JSON object, aborts the
                    // whole load with this one message; rows already stored stay.
                    throw new RegisterException("Error while attempting to register global data items.");
                }
            }
        }

        #region IRegister
        public bool KeyExists(string key)
        {
            return dataStore.ContainsKey(key);
        }

        public string GetValue(string key)
        {
            // An unknown key throws KeyNotFoundException, so callers test with KeyExists first.
            return dataStore[key].Value;
        }

        public void SetValue(string key, string value)
        {
            dataStore[key].Value = value;
        }
        
        public bool InKeyExists(string inKey)
        {
            return inNameDict.ContainsKey(inKey);
        }
        public void SetInValue(string inKey, string value)
        {
            dataStore[inNameDict[inKey]].Value = value;
        }
        #endregion
    }
}
