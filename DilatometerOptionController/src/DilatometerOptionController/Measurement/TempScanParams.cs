/*
 * Holds temperature scan settings: start and end temperature, rate and temperature mode. Json.NET
 * serializes them under the display names, and a missing Temp Mode is populated as 0. Accept
 * dispatches to the visitor's TempScanParams overload, which builds a TempScan.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace DilatometerOptionController.Measurement
{

    class TempScanParams : MeasureParamsBase
    {
        [JsonProperty("Start Temperature")]
        public double Temp_SP_Start { get; set; }
        [JsonProperty("End Temperature")]
        public double Temp_SP_Final { get; set; }
        [JsonProperty("Rate")]
        public double Temp_Rate { get; set; }

        /// <summary>
        /// TempScan casts this value to the instrument's temperature approach enum for both the
        /// approach and the ramp.
        /// </summary>
        [JsonProperty("Temp Mode", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int Temp_Mode { get; set; }

        public TempScanParams()
        {
            Name = "Temperature Scan";
            // By default the scan runs from 300 down to 2 at rate 0.1.
            Temp_SP_Start = 300;
            Temp_SP_Final = 2;
            Temp_Rate = 0.1;
            Temp_Mode = 0;
        }

        public override void Accept(IMeasurementFactoryVisitor visitor)
        {
            visitor.Visit(this);
        }

    }
}
