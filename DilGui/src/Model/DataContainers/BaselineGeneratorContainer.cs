/*
 * JSON data holder for baseline generation settings. Its key names contain spaces, and only
 * attributed members are serialized, including the inherited Path under "ID".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DilGui.Model.DataContainers
{
    /// <summary>
    /// A mirrorred class for the BaselineGenerator power file in Dilatometer Library
    /// for the ease of bridging those two libraries with json.
    /// </summary>
    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class BaselineGeneratorContainer : BaseContainer
    {
        /// <summary>
        /// Written as the enum member's name rather than its number.
        /// </summary>
        [JsonProperty("Baseline Type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public BaselineType BaselineType { get; set; }

        [JsonProperty("Table Name")]
        public string TableName { get; set; }

        [JsonProperty("Reference Table ID")]
        public string ReferenceDataID { get; set; }

        /// <summary>
        /// Calibration tables are referenced by ID strings rather than embedded.
        /// </summary>
        [JsonProperty("Cell Calibration Table ID")]
        public string CellCalibrationVersionPath { get; set; }

        [JsonProperty("Probe Calibration Table ID")]
        public string ProbeCalibrationVersionPath { get; set; }

        /// <summary>
        /// Several measure regions can feed one baseline, and each entry is one region's ID string.
        /// </summary>
        [JsonProperty("Measure Region IDs")]
        public string[] MeasureRegionPaths { get; set; }

        [JsonProperty("Slope Average Size")]
        public float SlopeAverage { get; set; }

        [JsonProperty("Dilation Averaging and Output Interval")]
        public float DilationAveragingAndOutputInterval { get; set; }

        [JsonProperty("Point Count")]
        public int PointCount { get; set; }
    }
}
