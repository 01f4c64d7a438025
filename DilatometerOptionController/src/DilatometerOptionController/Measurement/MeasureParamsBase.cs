/*
 * Measurement parameters read from and written to JSON under spaced property names, with enums
 * stored as their names. Accept lets the factory visitor pick the measurement type from the
 * concrete parameter class.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using DilatometerOptionController.Hardware;

namespace DilatometerOptionController.Measurement {
    internal abstract class MeasureParamsBase {
       
        /// <summary>
        /// Each subclass calls visitor.Visit(this), so the overload for its own type runs.
        /// </summary>
        public abstract void Accept(IMeasurementFactoryVisitor visitor);
        protected MeasureParamsBase() {
            Name = "";
            Settle_Time = 0;
            StreamOnStart = false;
            Mode = AcquisitionMode.Standard;
        }
      
        [JsonProperty("Scan Name")]
        public string Name { get; set; }
        [JsonProperty("Settle Time")]
        public double Settle_Time { get; set; }
        [JsonProperty("Stream On Start")]
        public bool StreamOnStart { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("Mode")]
        public AcquisitionMode Mode { get; set; }
    }

    internal class ContinuousMeasureParams: MeasureParamsBase {

        public enum MeasureAction {
            Stop,
            Start
        }

        public ContinuousMeasureParams() {
            // Overrides the empty name that the base constructor sets first.
            Name = "Continuous Measurement";
            this.ControlMode = ContinuousMeasureParams.MeasureAction.Start;
        }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("Control Mode")]
        public ContinuousMeasureParams.MeasureAction ControlMode { get; set; }

        public override void Accept(IMeasurementFactoryVisitor visitor) {
            visitor.Visit(this);
        }
    }
}
