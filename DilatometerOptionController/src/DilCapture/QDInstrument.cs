/*
 * Adapts a local instrument connection to IInstrument by turning its ref-parameter getters into
 * out-parameter methods and passing setpoint commands through unchanged. Each getter seeds locals
 * with zero or an Unknown status, calls the connection once, copies the locals into the out
 * parameters and returns the connection's integer result as is. A reference count decides when the
 * wrapped connection is released. Holders raise it with IncrementRefcount when they take the
 * wrapper, and each Dispose lowers it, so only the last Dispose releases the connection.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using String = System.String;
using QuantumDesign.QDInstrument.LocalQDInstrumentClasses;
using DilCapture.Interfaces;

namespace DilCapture
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal class QDInstrument : IInstrument, IDisposable
    {
        /// <summary>
        /// The wrapped connection, shared by every holder of this wrapper; it is released only from
        /// Dispose, when the count returns to zero.
        /// </summary>
        private readonly LocalQDInstrument theInstrument;
        /// <summary>
        /// Starts at zero, so each holder must call IncrementRefcount before its matching Dispose
        /// for the last Dispose to bring the count back to exactly zero.
        /// </summary>
        uint refCount = 0;

        public void IncrementRefcount()
        {
            refCount++;
        }

        public QDInstrument(LocalQDInstrument instrument)
        {
            theInstrument = instrument;
        }

        /// <summary>
        /// Out parameters are unassigned on entry and cannot be passed by ref, so the call goes
        /// through seeded locals; if the connection leaves them untouched the caller gets 0 and
        /// Unknown.
        /// </summary>
        public int GetTemperatureEx(out double temperature, out QuantumDesign.QDInstrument.QDInstrumentBase.TemperatureStatus status, out double timestamp)
        {
            QuantumDesign.QDInstrument.QDInstrumentBase.TemperatureStatus stat = QuantumDesign.QDInstrument.QDInstrumentBase.TemperatureStatus.Unknown;
            double pos = 0;
            int ret = 0;
            double ts = 0;
            // The return code is not inspected; the outputs are copied whatever it is, so callers
            // must check it themselves.
            ret = theInstrument.GetTemperatureEx(ref pos, ref stat, ref ts);
            status = stat;
            temperature = pos;
            timestamp = ts;
            return ret;
        }

        public int SetTemperature(double temp_sp, double rate,
                                  QuantumDesign.QDInstrument.QDInstrumentBase.TemperatureApproach mode)
        {
            return theInstrument.SetTemperature(temp_sp, rate, mode);
        }

        public int SetField(double field_sp, double rate,
                            QuantumDesign.QDInstrument.QDInstrumentBase.FieldApproach approach,
                            QuantumDesign.QDInstrument.QDInstrumentBase.FieldMode mode)
        {
            return theInstrument.SetField(field_sp, rate, approach, mode);
        }

        public int SetChamber(QuantumDesign.QDInstrument.QDInstrumentBase.ChamberCommand code)
        {
            return theInstrument.SetChamber(code);
        }

        public int GetFieldEx(out double field, out QuantumDesign.QDInstrument.QDInstrumentBase.FieldStatus status, out double timestamp)
        {
            QuantumDesign.QDInstrument.QDInstrumentBase.FieldStatus stat = QuantumDesign.QDInstrument.QDInstrumentBase.FieldStatus.Unknown;
            double pos = 0;
            int ret = 0;
            double ts = 0;
            ret = theInstrument.GetFieldEx(ref pos, ref stat, ref ts);
            field = pos;
            status = stat;
            timestamp = ts;
            return ret;
        }

        public int GetPressureEx(out double pressure, out int units, out double timestamp)
        {
            double pos = 0;
            int u = 0;
            int ret = 0;
            double ts = 0;
            ret = theInstrument.GetPressureEx(ref pos, ref u, ref ts);
            pressure = pos;
            units = u;
            timestamp = ts;
            return ret;
        }
        public int GetChamberEx(out QuantumDesign.QDInstrument.QDInstrumentBase.ChamberStatus status, out double timestamp)
        {
            QuantumDesign.QDInstrument.QDInstrumentBase.ChamberStatus stat = QuantumDesign.QDInstrument.QDInstrumentBase.ChamberStatus.Unknown;
            int ret = 0;
            double ts = 0;
            ret = theInstrument.GetChamberEx(ref stat, ref ts);
            status = stat;
            timestamp = ts;
            return ret;
        }

        public int GetTempLimits(out double minTemp, out double maxTemp, out double minRate, out double maxRate)
        {
            double mt = 0;
            double Mt = 0;
            double mr = 0;
            double Mr = 0;
            int ret = theInstrument.GetTempLimits(ref mt, ref Mt, ref mr, ref Mr);
            minTemp = mt;
            maxTemp = Mt;
            minRate = mr;
            maxRate = Mr;
            return ret;
        }
        /// <summary>
        /// On a nonzero result the call is made again after 500 ms, and only that second result is
        /// returned; the outputs hold whatever the last call left in the locals, which is zero if
        /// neither call filled them.
        /// </summary>
        public int GetMagnetLimits(out double maxField, out double minRate, out double maxRate)
        {
            double Mf = 0;
            double mR = 0;
            double MR = 0;
            int ret = theInstrument.GetMagnetLimits(ref Mf, ref mR, ref MR);
            if (ret != 0) //Retry once
            {
                System.Threading.Thread.Sleep(500);
                ret = theInstrument.GetMagnetLimits(ref Mf, ref mR, ref MR);
            }
            maxField = Mf;
            minRate = mR;
            maxRate = MR;
            return ret;
        }

        /// <summary>
        /// The setpoint mode comes back as a plain int rather than an approach enum.
        /// </summary>
        public int GetTemperatureSetpoint(out double temperature, out double rate, out int mode)
        {
            double temp = 0;
            double r = 0;
            int m = 0;
            int ret = theInstrument.GetTemperatureSetpoints(ref temp, ref r, ref m);
            temperature = temp;
            rate = r;
            mode = m;
            return ret;
        }

        #region IDisposable Members

        /// <summary>
        /// Example: two GetInstrument calls leave the count at 2; the first Dispose lowers it to 1
        /// and keeps the connection open, and the second lowers it to 0 and releases it.
        /// </summary>
        public void Dispose()
        {
            refCount--;
            if (refCount == 0) theInstrument.Release();
        }

        #endregion
    }
}
