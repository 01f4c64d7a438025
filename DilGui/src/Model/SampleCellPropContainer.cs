/*
 * Sample and cell properties in JSON, with a display string made of the sample name and its
 * effective date.
 */
using System;
using Newtonsoft.Json;

namespace DilGui.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SampleCellPropContainer : BaseContainer
    {
        [JsonProperty("Effective Timestamp")]
        public double EffectiveTimestamp { get; set; }

        [JsonProperty("Description")]
        public string SampleName { get; set; }

        [JsonProperty("Comments")]
        public string SampleComment { get; set; }

        [JsonProperty("Sample Length")]
        public double SampleLength_mm { get; set; }

        [JsonProperty("Rotator Angle")]
        public double RotatorAngle_deg { get; set; }

        [JsonProperty("Sample Slot")]
        public string SampleSlot { get; set; }

        [JsonProperty("Cell Serial Number ID")]
        public string CellSerialNumber { get; set; }

        [JsonProperty("Probe Serial Number ID")]
        public string ProbeSerialNumber { get; set; }

        public string NameAndPropString
        {
            get
            {
                // EffectiveTimestamp counts seconds from this date, and the kind is left
                // unspecified, so no time zone shift is applied.
                DateTime referenceData = new DateTime(1899, 12, 30, 0, 0, 0, 0);
                referenceData = referenceData.AddSeconds(EffectiveTimestamp);
                // For example, a timestamp of 3600 gives "12/30/1899 01:00", and the display
                // string becomes "<name> (12/30/1899 01:00)".
                string effectiveDate = referenceData.ToString("MM/dd/yyyy HH:mm");
                string result = SampleName + " (" + effectiveDate + ")";
                return result;
            }
        }
    }
}
