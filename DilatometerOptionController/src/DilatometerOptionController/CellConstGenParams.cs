/*
 * Holds the settings for one cell constant calculation, serialized to JSON under the quoted
 * display names, and checks that the temperature window used for integration is valid.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DilatometerOptionController
{
    /// <summary>
    /// With opt-in serialization only members marked JsonProperty are written, so ID and projectID
    /// are left out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CellConstGenParams
    {
        private static readonly double MIN_TEMP = 2.0;
        private static readonly double MAX_TEMP = 400.0;

        public string ID;
        public string projectID;

        /// <summary>
        /// The defaults of 79.9 K and 300 K already pass Validate.
        /// </summary>
        public CellConstGenParams()
        {
            lowTemperature = 79.9;
            highTemperature = 300.0;
        }

        [JsonProperty("Reference Table 1 ID")]
        public string referenceData1ID { get; set; }

        [JsonProperty("Reference Table 2 ID")]
        public string referenceData2ID { get; set; }

        [JsonProperty("Measure Region 1 ID")]
        public string measureRegion1Id { get; set; }

        [JsonProperty("Measure Region 2 ID")]
        public string measureRegion2Id { get; set; }

        [JsonProperty("Cell Calibration Verion 1")]
        public string cellCalVersion1 { get; set; }

        [JsonProperty("Cell Calibration Verion 2")]
        public string cellCalVersion2 { get; set; }

        [JsonProperty("Low Temperature")]
        public double lowTemperature { get; set; }

        [JsonProperty("High Temperature")]
        public double highTemperature { get; set; }


        /// <summary>
        /// Returns every problem found rather than stopping at the first. For example, low 500 K
        /// with high 300 K yields both the range error and the ordering error; an empty list means
        /// the window can be used.
        /// </summary>
        public List<DOCError> Validate()
        {
            List<DOCError> errors = new List<DOCError>();
            if (lowTemperature < MIN_TEMP || lowTemperature > MAX_TEMP || highTemperature < MIN_TEMP || highTemperature > MAX_TEMP)
            {
                string message = string.Format("Boundary temperatures must be between {0}K and {1}K.", MIN_TEMP, MAX_TEMP);
                errors.Add(new DOCError(message, DOCError.ErrorSeverity.Fatal));
            }
            if (lowTemperature >= highTemperature)
                errors.Add(new DOCError("High Temperature must be greater than Low Temperature.", DOCError.ErrorSeverity.Fatal));

            return errors;
        }

        /// <summary>
        /// MemberwiseClone copies each field, so the copy's values can be reassigned without
        /// changing this instance.
        /// </summary>
        public CellConstGenParams ShallowCopy()
        {
            return (CellConstGenParams)this.MemberwiseClone();
        }


    }
}
