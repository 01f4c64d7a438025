/*
 * Merged view settings in JSON: the source views and the .dat file sources, each given as a path
 * plus a prefix.
 */
using Newtonsoft.Json;

namespace DilGui.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MergedViewContainer : BaseViewContainer
    {
        [JsonProperty("Merge View IDs")]
        public MergeData[] ViewPathParams { get; set; }

        [JsonProperty("Datfile Paths")]
        public MergeData[] DatFilePathParams { get; set; }
    }
}
