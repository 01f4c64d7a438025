/*
 * Settings for resampling a baseline table onto an even grid. The index column name and step are
 * JSON-bound with defaults, while tableName and outputPath are assigned in code.
 */
using Newtonsoft.Json;

namespace DilatometerOptionController
{
    [JsonObject(MemberSerialization.OptIn)]
    class BaselineInterpolationParams
    {
        public BaselineInterpolationParams()
        {
            this.interpolationColumnName = "Sample Temperature (K)";
            this.interpolationIncrement = .1;
        }

        [JsonProperty("Interpolation Column Name")] public string interpolationColumnName;
        [JsonProperty("Interpolation Increment")] public double interpolationIncrement;
        public string tableName { get; set; }
        public string outputPath { get; set; }
    }
}
