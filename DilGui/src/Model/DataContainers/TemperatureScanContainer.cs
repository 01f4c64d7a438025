/*
 * Extends the base scan parameters with a temperature sweep: a start and end temperature, a rate,
 * and how the target temperature is approached. Each is mapped to its own JSON key.
 */
using Newtonsoft.Json;

namespace DilGui.Model.DataContainers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TemperatureScanContainer : BaseMeasScanContainer
    {
        [JsonProperty("Start Temperature")]
        public double TempStart { get; set; }

        [JsonProperty("End Temperature")]
        public double TempFinal { get; set; }

        [JsonProperty("Rate")]
        public double TempRate { get; set; }

        [JsonProperty("Temp Mode")]
        public TempApproachType TempMode { get; set; }
    }
}
