/*
 * Adds field sweep settings to the base scan container: start field, end field, rate, approach and
 * magnet drive mode, each under its own JSON key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DilGui.Model.DataContainers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FieldScanContainer : BaseMeasScanContainer
    {

        #region Public Propertes

        [JsonProperty("Start Field")]
        public double FieldStart
        {
            get;
            set;
        }

        [JsonProperty("End Field")]
        public double FieldFinal
        {
            get;
            set;
        }

        [JsonProperty("Rate")]
        public double FieldRate
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike Mode, this and MagnetDriveMode carry no StringEnumConverter attribute, so they
        /// use the serializer's configured enum handling, which in Json.NET is numeric by default.
        /// </summary>
        [JsonProperty("Approach")]
        public FieldApproachType FieldApproachMode
        {
            get;
            set;
        }

        [JsonProperty("Field Mode")]
        public MagnetMode MagnetDriveMode
        {
            get;
            set;
        }

        #endregion
    }
}
