/*
 * Holds the settings of a field scan: start field, end field, rate, approach and field mode.
 * Json.NET serializes them under the names given in the attributes. Accept passes this object to
 * the visitor's FieldScanParams overload, which builds the matching measurement.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace DilatometerOptionController.Measurement
{

    class FieldScanParams : MeasureParamsBase
    {
        [JsonProperty("Start Field")]
        public double Field_SP_Start { get; set; }
        [JsonProperty("End Field")]
        public double Field_SP_Final { get; set; }
        [JsonProperty("Rate")]
        public double Field_Rate { get; set; }

        /// <summary>
        /// With DefaultValueHandling.Populate, JSON that omits this key deserializes it as 0.
        /// </summary>
        [JsonProperty("Approach", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int Approach { get; set; }

        [JsonProperty("Field Mode", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int Field_Mode { get; set; }

        public FieldScanParams()
        {
            Name = "Field Scan";
            // By default the scan sweeps from -90000 to 90000 at rate 10, with approach and field
            // mode 0.
            Field_SP_Start = -90000;
            Field_SP_Final = 90000;
            Field_Rate = 10;
            Approach = 0;
            Field_Mode = 0;
        }

        public override void Accept(IMeasurementFactoryVisitor visitor)
        {
            visitor.Visit(this);
        }

    }
}
