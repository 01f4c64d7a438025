/*
 * Holds one measurement region as read from and written to JSON, and builds display strings for
 * it. NameAndPropString appends a range summary to the region name. The summary depends on whether
 * a measurement is running and on the region type. FullDisplayForView adds the start date and the
 * cell and probe serial numbers. The two timestamp setters raise change notifications, including
 * one for NameAndPropString, so a bound label refreshes when either timestamp changes.
 */
using System;
using Newtonsoft.Json;

namespace DilGui.Model
{
    /// <summary>
    /// With opt-in serialization, only members marked JsonProperty go to JSON, so IsRunningMeas,
    /// the serial numbers and both display strings stay out of it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class MeasurementRegionContainer : BaseContainer
    {
        /// <summary>
        /// Chooses which range NameAndPropString reports: a temperature sweep, a field sweep, or an
        /// elapsed time.
        /// </summary>
        public enum RegionType
        {
            vsH,
            vsT,
            continuous
        }

        [JsonProperty("Name")]
        public string MeasurementRegionName { get; set; }

        [JsonProperty("Comments")]
        public string Comments { get; set; }

        private double _startTimestamp;
        [JsonProperty("Start Timestamp")]
        public double StartTimestamp
        {
            get { return _startTimestamp; }
            // Raising NameAndPropString here matters because the continuous-type summary is
            // computed from both timestamps.
            set
            {
                _startTimestamp = value;
                RaisePropertyChanged("StartTimestamp");
                RaisePropertyChanged("NameAndPropString");
            }
        }

        private double _endTimestamp;
        [JsonProperty("End Timestamp")]
        public double EndTimestamp
        {
            get { return _endTimestamp; }
            set
            {
                _endTimestamp = value;   
                RaisePropertyChanged("EndTimestamp");
                RaisePropertyChanged("NameAndPropString");
            }
        }

        [JsonProperty("Region Type")]
        public RegionType MeasRegionType { get; set; }

        [JsonProperty("Is User Region")]
        public bool IsUserRegion { get; set; }

        [JsonProperty("Start Field")]
        public double StartField { get; set; }

        [JsonProperty("End Field")]
        public double EndField { get; set; }

        [JsonProperty("Start Temperature")]
        public double StartTemperature { get; set; }

        [JsonProperty("End Temperature")]
        public double EndTemperature { get; set; }

        [JsonProperty("Sample Properties ID")]
        public string SamplePropertiesId { get; set; }

        /// <summary>
        /// Runtime-only flag: it is not serialized, and setting it raises no change notification.
        /// </summary>
        private bool _isRunningMeas;
        public bool IsRunningMeas
        {
            get { return _isRunningMeas; }
            set { _isRunningMeas = value; }
        }
        public string NameAndPropString
        {
            get
            {
                string result = MeasurementRegionName;
                string mrRangeString = "";

                // A running measurement hides the range summary whatever the region type is.
                if (IsRunningMeas)
                {
                    mrRangeString = " (Running...)";
                }
                else
                {
                    switch (MeasRegionType)
                    {
                        case RegionType.vsT:
                            // Reports the temperature range at the starting field, for example "
                            // (<start> K to <end> K, at <field> Oe)" with each number formatted by
                            // NumToStr.
                            mrRangeString = " (" + NumToStr(StartTemperature) + " K to " + NumToStr(EndTemperature) + " K, at " + NumToStr(StartField) + " Oe)";
                            break;
                        case RegionType.vsH:
                            // Mirror of the vsT case: reports the field range at the starting
                            // temperature.
                            mrRangeString = " (" + NumToStr(StartField) + " Oe to " + NumToStr(EndField) + " Oe, at " + NumToStr(StartTemperature) + " K)";
                            break;
                        case RegionType.continuous:
                            // Timestamps are in seconds, so a start of 1000 and an end of 1090
                            // give 90 / 60 = 1.5, shown as " (1.50 min)".
                            double duration_min = (EndTimestamp - StartTimestamp) / 60;
                            mrRangeString = " (" + duration_min.ToString("F2") + " min)";
                            break;
                    }
                }
                return result + mrRangeString;
            }
        }
        public string CellSerialNumber { get; set; }
        public string ProbeSerialNumber { get; set; }

        public string FullDisplayForView
        {
            get
            {
                string result = NameAndPropString;

                // Timestamps count seconds from this date; because the kind is Local, the later
                // ToLocalTime call returns the value unshifted.
                System.DateTime dt1 = new System.DateTime(1899, 12, 30, 0, 0, 0, 0, System.DateTimeKind.Local);   // 12/30/1899 is a special date.
                // For example, a StartTimestamp of 86400 adds one day, giving midnight on
                // 12/31/1899.
                System.DateTime dt2 = dt1.AddSeconds(StartTimestamp);

                result += " [Date: " + dt2.ToLocalTime().ToString() + "] [Cell: " + CellSerialNumber + ", Probe: " + ProbeSerialNumber + "]";
                return result;
            }
        }
    }
}
