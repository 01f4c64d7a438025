/*
 * Builds the column layout for merging several timestamped input data files into one output from a
 * JSON-derived configuration. The params entry supplies output names, per-input prefixes and
 * timestamp or comment overrides, and the optional outputs array renames or drops single input
 * columns. ConstructColumnMap maps each input's column names to output names, ConstructHeaderList
 * orders the distinct output names, and ConstructOutputMap turns both into tables from input
 * column index to output column index. The column map and header list are computed once and
 * cached, so later changes to the configuration or to input headers are not picked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRIRIREX.FileIO.Interfaces;

namespace MergeDat
{
    public class MergeInitializationException : Exception { public MergeInitializationException(string s) : base(s) { } }

    class MergeInitializer
    {
        private List<ITimestampedDatFileReader> freaders = new List<ITimestampedDatFileReader>();
        private IDatFileWriter fwriter;
        private Dictionary<string, object> config;
        /// <summary>
        /// Keyed by input index (0-based, in freaders order), each entry maps an input column name
        /// to an output column name. It stays null until ConstructColumnMap first runs.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> columnMap;
        private List<string> headerList;
        private string timestampOutName;
        private string commentOutName;
        private string outputTitle;

        internal MergeInitializer(Dictionary<string, object> _config, List<ITimestampedDatFileReader> _freaders, IDatFileWriter _fwriter)
        {
            config = _config;
            freaders = _freaders;
            fwriter = _fwriter;

            // The params value is turned back into JSON text and parsed as a dictionary. Names it
            // does not set stay null, so the getters below fall back to the inputs.
            if (config.ContainsKey("params"))
            {
                Dictionary<string, object> initParams = JsonConvert.DeserializeObject<Dictionary<string, object>>(config["params"].ToString());
                if (initParams.ContainsKey("output_title"))
                    OutputTitle = (string)initParams["output_title"];
                if (initParams.ContainsKey("timestamp_output_name"))
                    TimestampColumnName = (string)initParams["timestamp_output_name"];
                if (initParams.ContainsKey("comment_output_name"))
                    CommentColumnName = (string)initParams["comment_output_name"];
            }
        }

        public string TimestampColumnName
        {
            get
            {
                // Without an explicit timestamp_output_name, the first input's timestamp column
                // name is used, so freaders must then be non-empty.
                if (timestampOutName == null)
                {
                    timestampOutName = freaders[0].TimestampColumnName;
                }
                return timestampOutName;
            }
            private set
            {
                timestampOutName = value;
            }
        }

        public string CommentColumnName
        {
            get
            {
                if (commentOutName == null)
                {
                    commentOutName = freaders[0].CommentColumnName;
                }
                return commentOutName;
            }
            private set
            {
                commentOutName = value;
            }
        }

        public string OutputTitle
        {
            get
            {
                // With no output_title configured, every file-header line starting with TITLE, (in
                // any case) across all inputs contributes its remainder, joined with a comma and a
                // space. For example, TITLE,Run A in one input and TITLE,Run B in another give Run
                // A, Run B. If no input has such a line, the title stays null and is searched
                // again on the next get.
                if(outputTitle == null)
                {
                    for (int i = 0; i < freaders.Count; i++)
                    {
                        string pattern = "^TITLE,";
                        Regex rx = new Regex(pattern, RegexOptions.IgnoreCase);
                        List<string> headers = freaders[i].GetFileHeader();
                        for (int j = 0; j < headers.Count; j++)
                        {
                            if (rx.IsMatch(headers[j]))
                            {
                                if (outputTitle == null)
                                    outputTitle = headers[j].Substring(6).Trim(); //6 is length of "TITLE,"
                                else
                                    outputTitle = outputTitle + ", " + headers[j].Substring(6).Trim();
                            }
                        }
                    }
                }
               
                return outputTitle;
            }           
            private set
            {
                outputTitle = value;
            }
        }

        internal Dictionary<int, Dictionary<string, string>> ConstructColumnMap()
        {
            if (columnMap == null)
            {
                // Unlike the constructor, this step requires a params entry in config.
                Dictionary<string, object> initParams = JsonConvert.DeserializeObject<Dictionary<string, object>>(config["params"].ToString());

                // With passthrough on, which is the default, every input column not claimed as
                // timestamp or comment is carried over under a prefixed name. With it off, only
                // the timestamp and comment columns enter the map, so outputs entries can only
                // rename those.
                bool initForPassthrough = true;
                if(initParams.ContainsKey("init_for_passthrough"))
                    initForPassthrough = (bool)initParams["init_for_passthrough"];


                // get prefixes
                List<string> prefixes = new List<string>();
                string alphas = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                // The prefix for input i comes from prefix{i+1}; otherwise it is a letter and a
                // dot, so the first input gets A. and the second gets B.
                for (int i = 0, n= freaders.Count; i < n; i++)
                {
                    string prfx = "prefix" + (i + 1).ToString();
                    if (initParams.ContainsKey(prfx))
                        prefixes.Add((string)initParams[prfx]);
                    else
                        prefixes.Add(alphas[i] + ".");
                }

                // create output map
                columnMap = new Dictionary<int, Dictionary<string, string>>();
                for (int i = 0; i < freaders.Count; i++)
                {
                    columnMap[i] = new Dictionary<string, string>();
                }

                for (int i = 0; i < freaders.Count; i++)
                {
                    // These override keys are 0-based, so timestamp0_name and comment0_name apply
                    // to the first input, unlike the 1-based prefix and in keys.
                    string pSearch = "timestamp" + i.ToString() + "_name";
                    string overrideTstamp = freaders[i].TimestampColumnName;
                    if (initParams.ContainsKey(pSearch))
                        overrideTstamp = (string)initParams[pSearch];

                    pSearch = "comment" + i.ToString() + "_name";
                    string overrideComment = freaders[i].CommentColumnName;
                    if (initParams.ContainsKey(pSearch))
                        overrideComment = (string)initParams[pSearch];

                    List<string> headerItems = freaders[i].GetDataHeaderItems();

                    foreach (string s in headerItems)
                    {
                        // The comment is tested first, so if both overrides name the same column,
                        // it maps to the comment output. An empty comment output name leaves the
                        // comment column out.
                        if (s == overrideComment)
                        {
                            if (CommentColumnName != "")
                                columnMap[i][s] = CommentColumnName;
                        }
                        else if(s == overrideTstamp)
                            columnMap[i][s] = TimestampColumnName;
                        else if(initForPassthrough)
                            columnMap[i][s] = prefixes[i] + s;
                    }
                }


                // update columns map from Maps
                if (config.ContainsKey("outputs"))
                {
                    // Each outputs entry is an object such as {"in2": "Temp", "out":
                    // "Temperature"}. The key inN picks input N, and its value names a column in
                    // that input. With an out key the column is renamed to that value; without one
                    // the column is removed from the map and is not written.
                    JArray outputs = (JArray)config["outputs"];
                    foreach (var obj in outputs)
                    {
                        Dictionary<string, string> maps = JsonConvert.DeserializeObject<Dictionary<string, string>>(obj.ToString());
                        string pattern = @"^in\d+$";
                        Regex rx = new Regex(pattern, RegexOptions.IgnoreCase);
                        foreach (var kvp in maps)
                        {
                            if (rx.IsMatch(kvp.Key))
                            {
                                int index = int.Parse(kvp.Key.Substring(2)) - 1; //0 based off of in1
                                if (maps.ContainsKey("out"))
                                {
                                    if (columnMap.ContainsKey(index))
                                    {
                                        // Renaming works only on columns already in the map, so a
                                        // column left out because passthrough is off, or removed
                                        // by an earlier entry, throws.
                                        if (columnMap[index].ContainsKey(kvp.Value))
                                        {
                                            columnMap[index][kvp.Value] = maps["out"];
                                        }
                                        else
                                        {
                                            throw new MergeInitializationException("Attempted input file mapping with invalid key: " + kvp.Key + ".");
                                        }
                                    }
                                    else
                                    {
                                        throw new MergeInitializationException("Attempted input file mapping with invalid index: " + index + ".");
                                    }
                                }
                                else
                                {
                                    // Removal ignores a column that is not present.
                                    if (columnMap[index].ContainsKey(kvp.Value))
                                        columnMap[index].Remove(kvp.Value);
                                }
                            }
                        }
                    }
                }
            }
            return columnMap;
        }

        public List<string> ConstructHeaderList()
        {
            if (headerList == null)
            {
                Dictionary<int, Dictionary<string, string>> colmap = ConstructColumnMap();
                // The set merges columns that several inputs map to the same output name, so they
                // share one output column. Timestamp and comment names are left out here and
                // placed first below.
                HashSet<string> headers = new HashSet<string>();

                foreach (var cols in colmap.Values)
                {
                    foreach (string col in cols.Values)
                    {
                        if ((col != TimestampColumnName) && (col != CommentColumnName))
                            headers.Add(col);
                    }
                }

                headerList = new List<string>();
                // Output column order is the comment first (unless its name is empty), then the
                // timestamp, then the remaining names.
                if (CommentColumnName != "")
                    headerList.Add(CommentColumnName);
                headerList.Add(TimestampColumnName);
                headerList.AddRange(headers);
            }
            return headerList;
        }

        /// <summary>
        /// The result maps each input index to a table from input column position to output column
        /// position. For example, input 0 has columns T1, Time and Note, where Note is the comment
        /// column and the outputs are named Comment and Time. That gives the header Comment, Time,
        /// A.T1 and the table {0→2, 1→1, 2→0}. This map is rebuilt on every call.
        /// </summary>
        public Dictionary<int, Dictionary<int,int>> ConstructOutputMap()
        {
            Dictionary<int, Dictionary<string, string>> colmap = ConstructColumnMap();
            List<string> outputHeader = ConstructHeaderList();
            Dictionary<string, int> headerIndex = new Dictionary<string, int>();
            for (int i = 0; i < outputHeader.Count; i++)
            {
                headerIndex[outputHeader[i]] = i;
            }
            Dictionary<int, Dictionary<int, int>> outputMap = new Dictionary<int, Dictionary<int, int>>();
            for (int i = 0; i < freaders.Count; i++)
            {
                outputMap[i] = new Dictionary<int, int>();
            }
            foreach (var cols in colmap)
            {
                List<string> inputHeaderList = freaders[cols.Key].GetDataHeaderItems();
                Dictionary<string, int> inputHeaderIndex = new Dictionary<string, int>();
                for (int i = 0; i < inputHeaderList.Count; i++)
                    inputHeaderIndex[inputHeaderList[i]] = i;

                foreach (var h in cols.Value)
                {
                    // Input columns dropped from the column map get no entry here.
                    outputMap[cols.Key][inputHeaderIndex[h.Key]] = headerIndex[h.Value];
                }
            }

            return outputMap;
        }
        
    }
}
