/*
 * Carries a snapshot of a measurement for JSON output: its name, status text, remaining time,
 * measurement type, parameters and region path. Only the constructor assigns these values inside
 * the class, because every setter is private.
 */
using Newtonsoft.Json;

namespace DilatometerOptionController.Measurement
{

    class MeasureStatus
    {
        [JsonProperty(nameof(Name))]
        public string Name { get; private set; }

        [JsonProperty(nameof(Comment))]
        public string Comment { get; private set; }

        [JsonProperty("Measure Type")]
        public string MeasureType { get; private set; }

        [JsonProperty("Execution Status")]
        public string CaptureStatus { get; private set; }

        /// <summary>
        /// Holds the seconds-based countdown that TempScan computes while it waits for the settling
        /// time.
        /// </summary>
        [JsonProperty("Time Remaining")]
        public long Countdown { get; private set; }

        [JsonProperty("Measure Params")]
        public MeasureParamsBase MeasureParams { get; private set; }

        [JsonProperty(nameof(Region))]
        public string Region { get; private set; }

        /// <summary>
        /// The constructor never sets Comment, so Comment stays null.
        /// </summary>
        public MeasureStatus(string _name, string _status, long countdown, string _measureType, MeasureParamsBase _parms, string _region)
        {
            Name = _name;
            MeasureType = _measureType;
            CaptureStatus = _status;
            Countdown = countdown;
            MeasureParams = _parms;
            Region = _region;
        }
    }
}
