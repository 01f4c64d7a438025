/*
 * Stands in for the instrument without any connection. Every getter returns 0 with constant
 * readings, every setter ignores its arguments and returns 0, and reference counting and Dispose
 * do nothing, so the interface can be exercised without hardware.
 */
using System;
using QuantumDesign.QDInstrument;
using QuantumDesign.QDInstrument.LocalQDInstrumentClasses;
using DilCapture.Interfaces;

namespace DilCapture
{
    internal class SimInstrument : IInstrument, IDisposable {

        /// <summary>
        /// No count is kept, so any number of holders can take and dispose this object in any
        /// order.
        /// </summary>
        public void IncrementRefcount()
        {
        }

        /// <summary>
        /// Temperature is fixed at 300 with Unknown status, and the timestamp stays 0 on every
        /// call.
        /// </summary>
        public int GetTemperatureEx(out double temperature, out QuantumDesign.QDInstrument.QDInstrumentBase.TemperatureStatus status, out double timestamp)
        {
            temperature = 300;
            status = QuantumDesign.QDInstrument.QDInstrumentBase.TemperatureStatus.Unknown;
            timestamp = 0;
            return 0;
        }

        public int GetFieldEx(out double field, out QuantumDesign.QDInstrument.QDInstrumentBase.FieldStatus status, out double timestamp)
        {
            field = 0;
            status = QuantumDesign.QDInstrument.QDInstrumentBase.FieldStatus.Unknown;
            timestamp = 0;
            return 0;
        }

        public int GetPressureEx(out double pressure, out int units, out double timestamp)
        {
            pressure = 0;
            units = 0;
            timestamp = 0;
            return 0;
        }
        public int GetChamberEx(out QuantumDesign.QDInstrument.QDInstrumentBase.ChamberStatus status, out double timestamp)
        {
            status = QuantumDesign.QDInstrument.QDInstrumentBase.ChamberStatus.Unknown;
            timestamp = 0;
            return 0;
        }

        /// <summary>
        /// Setpoints are discarded, so GetTemperatureSetpoint keeps reporting 300 at rate 10
        /// whatever was requested.
        /// </summary>
        public int SetTemperature(double temp_sp, double rate, QuantumDesign.QDInstrument.QDInstrumentBase.TemperatureApproach mode)
        {
            return 0;
        }

        public int SetField(double field_sp, double rate, QuantumDesign.QDInstrument.QDInstrumentBase.FieldApproach approach, QuantumDesign.QDInstrument.QDInstrumentBase.FieldMode mode)
        {
            return 0;
        }

        public int SetChamber(QuantumDesign.QDInstrument.QDInstrumentBase.ChamberCommand code)
        {
            return 0;
        }

        /// <summary>
        /// Fixed limits: temperature from 1.7 to 400 with rates from 0.1 to 20; the magnet limits
        /// below allow fields up to 7.0e4 with rates from 0.1 to 700.
        /// </summary>
        public int GetTempLimits(out double minTemp, out double maxTemp, out double minRate, out double maxRate)
        {
            minTemp = 1.7;
            maxTemp = 400;
            minRate = 0.1;
            maxRate = 20;
            return 0;
        }
        public int GetMagnetLimits(out double maxField, out double minRate, out double maxRate)
        {
            maxField = 7.0e4;
            minRate = 0.1;
            maxRate = 700;
            return 0;
        }

        public int GetTemperatureSetpoint(out double temperature, out double rate, out int mode)
        {
            temperature = 300;
            rate = 10;
            mode = 0;
            return 0; 
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
