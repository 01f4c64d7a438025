/*
 * Run configuration deserialized from JSON: a view name, a list of scans and string run settings,
 * under the snake_case keys given in the attributes.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace DilSlicer
{
    public class Configuration : IConfiguration
    {
        [JsonProperty("view_name")]
        public string ViewName { get; set; }

        [JsonProperty("scans")]
        public List<Scan> ScanList { get; set; }

        [JsonProperty("run_config")]
        public Dictionary<string, string> RunConfigList { get; set; }  
    }
}
