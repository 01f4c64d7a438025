/*
 * Wraps an instrument's status queries as pollable read items that keep the latest and the
 * previous reading and render them as JSON. Each TriggerRead copies value into lastValue before it
 * queries, so DataChanged compares the new reading with the one before it. A read succeeds when
 * the instrument call returns 0. The temperature and field items count a change only when their
 * status differs, and they offer a full JSON form that adds the status to the compact form.
 */
using DilCapture.Interfaces;

namespace DilCapture
{
    /// <summary>
    /// This base holds the instrument shared by all four items. The value, lastValue and timestamp
    /// fields come from ReadItem.
    /// </summary>
    abstract class InstrumentReadItemBase<T> : ReadItem<T>
    {
        protected readonly IInstrument theInstrument;

        public InstrumentReadItemBase(IInstrument anInstrument)
        {
            theInstrument = anInstrument;
        }
    }

    class ChamberReadItem : InstrumentReadItemBase<int>
    {
        public ChamberReadItem(IInstrument anInstrument) : base(anInstrument)
        {
        }

        public override bool TriggerRead()
        {
            // The value is overwritten with the returned status even when the call fails, so a
            // failed read still shifts the history used by DataChanged.
            lastValue = value;
            int status;
            var returnStatus = (0 == theInstrument.GetChamberEx(out status, out timestamp));
            value = status;
            return returnStatus;
        }

        public override string ToString()
        {
            var theString = new JsonStringBuilder();
            theString.Append("time", timestamp);
            theString.Append("chamber_status", value);

            return theString.ToString();
        }
    }

    class PressureReadItem : InstrumentReadItemBase<PressureData>
    {
        public PressureReadItem(IInstrument anInstrument) : base(anInstrument)
        {
        }

        public override bool TriggerRead()
        {
            lastValue = value;
            // The out arguments write straight into the fields of value. The units are stored, but
            // ToString emits only the time and the pressure.
            return 0 == theInstrument.GetPressureEx(out value.pressure, out value.units, out timestamp);

        }

        public override string ToString()
        {
            var theString = new JsonStringBuilder();
            theString.Append("time", timestamp);
            theString.Append("chamber_pressure", value.pressure);

            return theString.ToString();
        }
    }

    class TempReadItem : InstrumentReadItemBase<TempData>, IFullDataOut
    {
        public TempReadItem(IInstrument anInstrument) : base(anInstrument)
        {
        }

        public override bool TriggerRead()
        {
            lastValue = value;
            int status;
            var returnStatus = (0 == theInstrument.GetTemperatureEx(out value.temp, out status, out timestamp));
            value.state = status;
            return returnStatus;
        }

        /// <summary>
        /// This check ignores the temperature and skips the base class's first-call true, so the
        /// first result depends on the state held before the latest read.
        /// </summary>
        public override bool DataChanged()
        {
            return value.state != lastValue.state;
        }

        /// <summary>
        /// The full form adds the status to the compact ToString output.
        /// </summary>
        public string ToStringFull()
        {
            var theString = new JsonStringBuilder();
            theString.Append("time", timestamp);
            theString.Append("sys_temp", value.temp);
            theString.Append("temperature_status", value.state);

            return theString.ToString();
        }

        public override string ToString()
        {
            var theString = new JsonStringBuilder();
            theString.Append("time", timestamp);
            theString.Append("sys_temp", value.temp);
            
            return theString.ToString();
        }

    }

    class FieldReadItem : InstrumentReadItemBase<FieldData>, IFullDataOut
    {
        public FieldReadItem(IInstrument anInstrument) : base(anInstrument)
        {

        }

        public override bool TriggerRead()
        {
            lastValue = value;
            int status;
            // This follows the same pattern as the temperature read: value.state is replaced by
            // the status whether or not the call returns 0.
            var returnStatus=( 0 == theInstrument.GetFieldEx(out value.field, out status, out timestamp));
            value.state = status;
            return returnStatus;
        }

        /// <summary>
        /// Only a change in field status counts; a changing field magnitude alone reports false.
        /// </summary>
        public override bool DataChanged()
        {
            return value.state != lastValue.state;
        }

        public string ToStringFull()
        {
            var theString = new JsonStringBuilder();
            theString.Append("time", timestamp);
            theString.Append("field", value.field);
            theString.Append("field_status", value.state);

            return theString.ToString();
        }

        public override string ToString()
        {
            var theString = new JsonStringBuilder();
            theString.Append("time", timestamp);
            theString.Append("field", value.field);

            return theString.ToString();
        }
    }
}
