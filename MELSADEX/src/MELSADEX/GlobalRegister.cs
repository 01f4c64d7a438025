/*
 * Holds named string values loaded from a JSON array, each reachable by its register name or by an
 * optional "in" alias. InitRegister fills two dictionaries: one maps names to entries and one maps
 * aliases to names. GetValue and SetValue work by name. SetInValue resolves an alias to its name
 * and then changes the same entry. Load failures come out as RegisterException.
 */
using System;
using System.Collections.Generic;

using MELSADEX.Interfaces;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MELSADEX
{
    public class RegisterException : Exception
    {
        public RegisterException(string message)
            : base(message)
        {

        }
    }

    public class RegisterKeyNotFoundException : Exception
    {
        public RegisterKeyNotFoundException(string message)
            : base(message)
        {

        }
    }

    public class GlobalRegister : IGlobalRegister, IRegister
    {
        /// <summary>
        /// The JSON keys "name", "in" and "init" fill Name, InName and Value. Value then holds the
        /// live value that SetValue and SetInValue overwrite.
        /// </summary>
        public class RowData
        {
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

            [JsonProperty("init")]
            public string Value
            {
                get;
                set;
            }
        }

        public GlobalRegister()
        {

        }

        /// <summary>
        /// Entries with a null or empty name are skipped. A repeated name or alias replaces the
        /// earlier mapping, and earlier entries are kept, so a second call merges into the first.
        /// </summary>
        public void InitRegister(JArray jsonCfg)
        {
            int counter = jsonCfg.Count;
            for(int i = 0; i < counter; i++)
            {
                try
                {
                    RowData tmp = JsonConvert.DeserializeObject<RowData>(jsonCfg[i].ToString());

                    if(String.IsNullOrEmpty(tmp.Name) == false)
                    {
                        dataStore[tmp.Name] = tmp;

                        if(String.IsNullOrEmpty(tmp.InName) == false)
                        {
                            inNameDict[tmp.InName] = tmp.Name;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure, including a malformed entry, surfaces as this
                    // RegisterException, and the original exception is not kept.
                    throw new RegisterException("Error while attempting to register global data items.");
                }
            }
        }

        public bool KeyExists(string key)
        {
            return dataStore.ContainsKey(key);
        }

        public string GetValue(string key)
        {
            // An unknown key makes the dictionary indexer throw KeyNotFoundException, here and in
            // SetValue.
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
            // The alias is resolved to the register name, and that shared RowData is updated, so
            // GetValue by name sees the new value.
            dataStore[inNameDict[inKey]].Value = value;
        }

        private Dictionary<string, RowData> dataStore = new Dictionary<string, RowData>();
        private Dictionary<string, string> inNameDict = new Dictionary<string, string>();
    }
}
