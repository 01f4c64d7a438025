/*
 * Json.NET-mapped container with the settings shared by measurement scans: name, comment, settle
 * time, stream-on-start flag and acquisition mode. The JSON keys are the human-readable names
 * given in the attributes, not the property names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DilGui.Model.DataContainers
{
    /// <summary>
    /// With OptIn, only members marked JsonProperty are serialized, including those in derived scan
    /// containers.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BaseMeasScanContainer : BaseContainer
    {

        #region Public Propertes

        [JsonProperty("Scan Name")]
        public string Name
        {
            get;
            set;
        }

        [JsonProperty("Scan Comment")]
        public string Comment
        {
            get;
            set;
        }

        [JsonProperty("Settle Time")]
        public double SettleTime
        {
            get;
            set;
        }

        [JsonProperty("Stream On Start")]
        public bool StreamOnStart
        {
            get;
            set;
        }

        /// <summary>
        /// StringEnumConverter writes the mode as its enum member name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("Mode")]
        public AcquisitionMode Mode
        {
            get;
            set;
        }

        #endregion
                
    }
}
