/*
 * Holds a cell calibration record read from JSON: serial number, thermometer table ID, cell
 * constant, capacitance, date and a current flag. DisplayInfo labels the record as either the
 * current version or a dated archive.
 */
using System;
using Newtonsoft.Json;

namespace DilGui.Model.DataContainers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CellCalibrationContainer : BaseContainer
    {
        #region JSON Data Members
        [JsonProperty("Serial Number")]
        public String SerialNumber { get; set; }

        [JsonProperty("Thermometer Table ID")]
        public String ThermTablePath { get; set; }

        [JsonProperty("Cell Constant")]
        public double CellConstant { get; set; }

        [JsonProperty("Cell Capacitance")]
        public double CellCapacitance { get; set; }

        [JsonProperty("Date")]
        public DateTime CreationTime { get; set; }

        [JsonProperty("Is Current")]
        public bool IsCurrent { get; set; }
        #endregion

        public String DisplayInfo
        {
            get
            {
                string displayInfo = "";

                // Current records hide the date. For every other record the label is "Archive ("
                // followed by the date in DateTime's default string form and ")".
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
