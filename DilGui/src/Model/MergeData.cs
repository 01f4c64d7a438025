/*
 * Pairs a path with the column prefix used for it when merging.
 */
using Newtonsoft.Json;

namespace DilGui.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MergeData
    {
        [JsonProperty("Path")]
        public string Path { get; set; }

        [JsonProperty("Prefix")]
        public string Prefix { get; set; }
    }
}
