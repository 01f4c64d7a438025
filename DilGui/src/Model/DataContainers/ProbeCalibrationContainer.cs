/*
 * Holds a probe calibration record (serial number, date, coax capacitance and current flag) and a
 * display label. Unlike the other containers it has no opt-in attribute, so Json.NET uses its
 * default rules and also writes public readable members such as DisplayInfo. Its JSON keys are
 * lower-case.
 */
using System;
using Newtonsoft.Json;

namespace DilGui.Model.DataContainers
{
    public class ProbeCalibrationContainer : BaseContainer
    {
        #region JSON Data Members
        [JsonProperty("Serial Number")]
        public String SerialNumber { get; set; }

        [JsonProperty("date")]
        public DateTime CreationTime { get; set; }

        [JsonProperty("coax capacitance")]
        public double ProbeCapacitance { get; set; }

        [JsonProperty("is current")]
        public bool IsCurrent { get; set; }
        #endregion

        public String DisplayInfo
        {
            get
            {
                string displayInfo = "";

                // Same labelling rule as the cell calibration: "Current Version", or "Archive
                // (date)" for older records.
                if (IsCurrent)
                    displayInfo = "Current Version";
                else
                {
                    displayInfo = "Archive (" + CreationTime + ")";
                }

                return displayInfo;
            }
        }
    }
}
