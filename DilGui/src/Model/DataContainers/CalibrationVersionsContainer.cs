/*
 * Describes one stored calibration version (serial number, version date and file path) and builds
 * a one-line label for lists. The label is tagged as current when the path contains "CURRENT" in
 * any letter case.
 */
using System;
using Newtonsoft.Json;

namespace DilGui.Model.DataContainers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CalibrationVersionsContainer : BaseContainer
    {
        #region JSON Data Members
        [JsonProperty("Serial Number")]
        public string SerialNumber { get; set; }

        [JsonProperty("Version Date")]
        public DateTime VersionDate { get; set; }

        [JsonProperty("File Path")]
        public string FilePath { get; set; }
        #endregion

        public String DisplayInfo
        {
            get
            {
                string addition = "";
                // ToUpper makes the match case-insensitive, so ".../current/..." also counts.
                // FilePath must be non-null here. The date is formatted with DateTime's default
                // string form.
                if (FilePath.ToUpper().Contains("CURRENT"))
                    addition = ", (Current)";
                return SerialNumber + ", " + VersionDate + addition;
            }
        }
    }
}
