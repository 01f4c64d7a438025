/*
 * Carries the status of a running measurement as read from JSON: its name, comment, type,
 * execution state, remaining time, region and the scan parameters it uses. Some C# names differ
 * from their JSON keys, such as CaptureStatus for "Execution Status" and Countdown for "Time
 * Remaining".
 */
using System;
using Newtonsoft.Json;


namespace DilGui.Model.DataContainers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MeasurementStatusContainer : BaseContainer
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Comment")]
        public string Comment { get; set; }

        [JsonProperty("Measure Type")]
        public string MeasureType { get; set; }

        [JsonProperty("Execution Status")]
        public string CaptureStatus { get; set; }

        [JsonProperty("Time Remaining")]
        public long Countdown { get; set; }

        [JsonProperty("Region")]
        public string Region { get; set; }

        /// <summary>
        /// Declared as the base scan type, so only members known to BaseMeasScanContainer are typed
        /// here.
        /// </summary>
        [JsonProperty("Measure Params")]
        public BaseMeasScanContainer MeasureParams { get; set; }
    }
}
