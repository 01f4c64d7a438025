using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DilGui.Model.DataContainers
{
    /// <summary>
    /// A container that organizes calibration test results into something that is resovlable from/to json string.
    /// Mirrored for the ease of bridging with the web service.
    /// "Message" tells the user what's wrong if the test did not pass.
    /// </summary>
    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class CellAndProbeTestResult
    {
        /// <summary>
        /// There is no inherited ID key here, and the keys are lowercase. The disposition travels
        /// as its enum name.
        /// </summary>
        [JsonProperty("disposition")]
        [JsonConverter(typeof(StringEnumConverter))]
        public Disposition Dispostion { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Measured and expected values are kept as text.
        /// </summary>
        [JsonProperty("measured")]
        public string Measured { get; set; }

        [JsonProperty("expected")]
        public string Expected { get; set; }
    }
}
