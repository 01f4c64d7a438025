/*
 * Holds the settings for baseline table generation, filled from a key/value dictionary by a JSON
 * round trip and checked by Validate. Only members tagged JsonProperty take part in JSON, so
 * projectID, SampleLength and baselinePath are set in code instead.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DilatometerOptionController
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BaselineGeneratorParams
    {
        /// <summary>
        /// These defaults survive deserialization for any key the dictionary lacks, because
        /// Json.NET constructs the object first and then sets only the properties it finds.
        /// </summary>
        public BaselineGeneratorParams()
        {
            PointCount = 100; 
            slopeAverage = 120;
            dilationAveragingAndOutputInterval = 10.0f;
            baselineType = BaselineType.ThermalExpansion;
            measureRegionIds = new string[0];
            tableName = "Default Table Name";
        }

        [JsonProperty("ID")]
        public string ID;
        public string projectID;
        /// <summary>
        /// StringEnumConverter reads and writes the enum by its member name rather than its number.
        /// </summary>
        [JsonConverter(typeof (StringEnumConverter))]
        [JsonProperty("Baseline Type")]
        public BaselineType baselineType { get; set; }
        [JsonProperty("Table Name")]
        public string tableName { get; set; }
        [JsonProperty("Reference Table ID")]
        public string referenceDataID { get; set; }
        [JsonProperty("Cell Calibration Table ID")]
        public string cellCalibrationVersionID { get; set; }
        [JsonProperty("Probe Calibration Table ID")]
        public string probeCalibrationVersionID { get; set; }
        [JsonProperty("Measure Region IDs")]
        public string[] measureRegionIds { get; set; }
        [JsonProperty("Slope Average Size")]
        public float slopeAverage { get; set; }
        [JsonProperty("Dilation Averaging and Output Interval")]
        public float dilationAveragingAndOutputInterval { get; set; }
        [JsonProperty("Point Count")]
        public int PointCount { get; set; }
        public double SampleLength { get; set; }
        public string baselinePath { get; set; }

        public IList<DOCError> Validate()
        {
            // all of the data is validated by the remote control and input validation objects
            // this function validates the remain parameters.

            List<DOCError> errors = new List<DOCError>();

            // Bounds are inclusive: 2 and 1000 pass, while 1 or 1001 adds one fatal error. An
            // empty list means the parameters are acceptable.
            if(PointCount < 2 || PointCount > 1000)
                errors.Add(new DOCError("Point Count must be between 2 and 1000 points.", DOCError.ErrorSeverity.Fatal));

            return errors;
        }

        public static BaselineGeneratorParams Deserialize(Dictionary<string, object> dict)
        {
            // Serializing the dictionary back to JSON lets display-name keys such as "Point Count"
            // map onto the matching members.
            var json = JsonConvert.SerializeObject(dict);
            BaselineGeneratorParams parameters = JsonConvert.DeserializeObject<BaselineGeneratorParams>(json);
            return parameters;
        }
        /// <summary>
        /// MemberwiseClone copies references, so the copy shares the same measureRegionIds array
        /// with this instance.
        /// </summary>
        public BaselineGeneratorParams ShallowCopy(){ return (BaselineGeneratorParams)this.MemberwiseClone(); }
    }
}
