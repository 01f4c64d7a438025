/*
 * Extends the base scan settings with a control mode that is serialized under the "Control Mode"
 * key as an enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DilGui.Model.DataContainers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ContinuousMeasurementScanContainer : BaseMeasScanContainer
    {

        #region Public Propertes

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("Control Mode")]
        public MeasureAction ControlMode
        {
            get;
            set;
        }

        #endregion
        
    }
}
