/*
 * Declares the contract for a shared instrument connection. Each Get...Ex method returns an int
 * code and hands back its reading through out parameters, most with a status and a timestamp. The
 * Set methods send temperature, field and chamber commands, and the limit getters report allowed
 * ranges. The interface is disposable, and IncrementRefcount lets more than one user hold the same
 * instance.
 */
using QuantumDesign.QDInstrument;
using System;

namespace DilCapture.Interfaces {
    public interface IInstrument : IDisposable {
        int GetTemperatureEx(out double temperature, out QDInstrumentBase.TemperatureStatus status, out double timestamp);
        int GetFieldEx(out double field, out QDInstrumentBase.FieldStatus status, out double timestamp);
        int GetPressureEx(out double pressure, out int units, out double timestamp);
        int GetChamberEx(out QDInstrumentBase.ChamberStatus status, out double timestamp);
        int SetTemperature(double temp_sp, double rate, QDInstrumentBase.TemperatureApproach mode);
        int SetField(double field_sp, double rate, QDInstrumentBase.FieldApproach approach, QDInstrumentBase.FieldMode mode);
        int SetChamber(QDInstrumentBase.ChamberCommand code);
        int GetTempLimits(out double minTemp, out double maxTemp, out double minRate, out double maxRate);
        int GetMagnetLimits(out double maxField, out double minRate, out double maxRate);
        int GetTemperatureSetpoint(out double temperature, out double rate, out int mode);
        void IncrementRefcount();
    }
}
