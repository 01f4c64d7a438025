/*
 * Raw dilation view settings in JSON: the chosen measurement region paths and the cell and probe
 * calibration table identifiers.
 */
using Newtonsoft.Json;

namespace DilGui.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RawDilationViewContainer : BaseViewContainer
    {
        [JsonProperty("Measure Region IDs")]
        public string[] SelectedMeasurementScans { get; set; }

        [JsonProperty("Cell Calibration Table ID")]
        public string CellCalibrationVersion { get; set; }

        [JsonProperty("Probe Calibration Table ID")]
        public string ProbeCalibrationVersion { get; set; }
    }
}
