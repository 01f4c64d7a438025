/*
 * Holds the settings of a magnetostriction view, written and read as JSON through Newtonsoft.Json.
 * Because serialization is opt-in, only the members marked JsonProperty are stored, under the
 * quoted key names rather than the property names, along with whatever the base container marks.
 */
using Newtonsoft.Json;

namespace DilGui.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MagnetostrictionViewContainer : BaseViewContainer
    {
        [JsonProperty("Analysis Type")]
        public MagnetostrictionAnalysisType MagstrictAnalysisType { get; set; }

        [JsonProperty("Measure Region IDs")]
        public string[] SelectedMeasurementScans { get; set; }

        [JsonProperty("Baseline Table ID")]
        public string BaselineTable { get; set; }

        [JsonProperty("Slope Average Size")]
        public double FieldSlopeAvg { get; set; }

        [JsonProperty("Dilation Averaging and Output Interval")]
        public double DilationAvgAndOutputInterval { get; set; }

        [JsonProperty("Cell Calibration Table ID")]
        public string CellCalibrationVersion { get; set; }

        [JsonProperty("Probe Calibration Table ID")]
        public string ProbeCalibrationVersion { get; set; }

        public MagnetostrictionViewContainer( ) { }

        /// <summary>
        /// The editor maps Absolute and Relative onto its two radio-button properties and reports
        /// any other value as an error.
        /// </summary>
        public enum MagnetostrictionAnalysisType
        {
            Absolute,
            Relative
        }
    }
}
