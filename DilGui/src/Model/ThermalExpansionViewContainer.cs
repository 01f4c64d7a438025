/*
 * Thermal expansion view settings in JSON: the analysis type, the chosen measurement regions, the
 * baseline, reference and comparison tables, the averaging settings and the cell and probe
 * calibration tables. Opt-in serialization keeps every member marked JsonProperty under the quoted
 * key.
 */
using Newtonsoft.Json;

namespace DilGui.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ThermalExpansionViewContainer : BaseViewContainer
    {
        /// <summary>
        /// Serialized as an enum value under "Analysis Type" because no converter is attached.
        /// </summary>
        public enum ThermalExpansionAnalysisType
        {
            Absolute,
            AbsoluteWithRef,
            Relative,
            Other
        }

        [JsonProperty("Analysis Type")]
        public ThermalExpansionAnalysisType ThermExpAnalysisType { get; set; }

        /// <summary>
        /// Holds measurement region paths, using the same JSON key as the raw dilation view.
        /// </summary>
        [JsonProperty("Measure Region IDs")]
        public string[] SelectedMeasurementScans { get; set; }

        [JsonProperty("Baseline Table ID")]
        public string BaselineTable { get; set; }

        [JsonProperty("Reference Table ID")]
        public string StdRefDataTable { get; set; }

        [JsonProperty("Comparison Reference ID")]
        public string ComparisonRefTable { get; set; }

        [JsonProperty("Slope Average Size")]
        public double TempSlopeAvg { get; set; }

        [JsonProperty("Dilation Averaging and Output Interval")]
        public double DilationAvgAndOutputInterval { get; set; }

        [JsonProperty("Cell Calibration Table ID")]
        public string CellCalibrationVersion { get; set; }

        [JsonProperty("Probe Calibration Table ID")]
        public string ProbeCalibrationVersion { get; set; }
    }
}
