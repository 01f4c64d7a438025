/*
 * Puts a real instrument connection behind IInstrument. Reads return cached values and writes only
 * record pending commands, both under one lock. A background task started in the constructor waits
 * two seconds, then every half second sends any pending chamber, temperature and field commands to
 * the instrument and refreshes the cached readings. Limits are read once at construction. Cleanup
 * cancels the loop, while Dispose and IncrementRefcount do nothing, so the connection is never
 * released here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuantumDesign.QDInstrument;
using QuantumDesign.QDInstrument.LocalQDInstrumentClasses;
using DilCapture.Interfaces;

namespace DilatometerOptionController.Hardware
{
    internal class SimInstrument : IInstrument, IDisposable
    {
        protected Task task;
        protected CancellationTokenSource tokenSource;
        /// <summary>
        /// The token the service loop polls; Cleanup cancels it through tokenSource.
        /// </summary>
        protected CancellationToken ct;
        const double ts_increment = 0.1;
        /// <summary>
        /// Guards every cached reading, pending setpoint and trigger flag. Tick holds it across its
        /// instrument calls, so a getter may wait for a whole refresh to finish.
        /// </summary>
        private readonly object _sync = new object();
        private readonly LocalQDInstrument theInstrument;
        
        #region Private Variables

        /// <summary>
        /// These defaults are reported until the first Tick overwrites them, which happens at least
        /// two seconds after construction.
        /// </summary>
        private double _temperature=300;
        private QDInstrumentBase.TemperatureStatus _temperatureStatus=QDInstrumentBase.TemperatureStatus.Stable;
        private double _field;
        private QDInstrumentBase.FieldStatus _fieldStatus=QDInstrumentBase.FieldStatus.AtZero;
        private QDInstrumentBase.ChamberStatus _chamberStatus=QDInstrumentBase.ChamberStatus.Sealed;
        private double _pressure=760;
        private int _pressureUnits;
        private double _timestamp = 3000000;

        /// <summary>
        /// Each setter stores its arguments here and raises its flag, and Tick sends the stored
        /// values once and clears the flag. Several calls between two ticks therefore collapse into
        /// the last one.
        /// </summary>
        private double _setTemperature;
        private double _setTemperatureRate;
        private QDInstrumentBase.TemperatureApproach _setTemperatureApproach;
        private double _setField;
        private double _setFieldRate;
        private QDInstrumentBase.FieldApproach _setFieldApproach;
        private QDInstrumentBase.FieldMode _setFieldMode;
        private bool setFieldTriggered;
        private QDInstrumentBase.ChamberCommand _chamberCommand;
        private bool _chamberCommandTriggered;

        #endregion Private Variables

        public void IncrementRefcount()
        {
        }

        /// <summary>
        /// Read from the host once, in the constructor, so no caller sees them zero (MeasurementManager
        /// keeps its first read). They are never refreshed, and GetTempLimits and GetMagnetLimits read
        /// them without the lock.
        /// </summary>
        private double temp_minTemp = 0, temp_maxTemp = 0, temp_minRate = 0, temp_maxRate = 0;
        private double field_maxField = 0, field_minRate = 0, field_maxRate = 0;
        private bool setTemperatureTriggered = false;

        /// <summary>
        /// The limit reads run on the constructing thread before the loop starts, and their return
        /// codes are ignored, so a failed read leaves that limit at zero.
        /// </summary>
        public SimInstrument(LocalQDInstrument instrument)
        {
            theInstrument = instrument;
            theInstrument.GetTempLimits(ref temp_minTemp, ref temp_maxTemp, ref temp_minRate, ref temp_maxRate);
            theInstrument.GetMagnetLimits(ref field_maxField, ref field_minRate, ref field_maxRate);

                // service loop to ensure we keep our working variables up to date with the instrument
                tokenSource = new CancellationTokenSource();
                ct = tokenSource.Token;
                // The task is created with the token, so a cancellation that comes before it
                // starts keeps it from running at all.
                task = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
                task.Start();
        }
        #region IInstrument Interface

        /// <summary>
        /// Returns the cached values without calling the instrument, and always returns 0, even
        /// when the last refresh failed.
        /// </summary>
        int IInstrument.GetTemperatureEx(out double temperature, out QDInstrumentBase.TemperatureStatus status, out double timestamp)
        {
            lock (_sync)
            {
                temperature = _temperature;
                status = _temperatureStatus;
                timestamp = _timestamp;
            }

            return (int)0;
        }

        int IInstrument.GetFieldEx(out double field, out QDInstrumentBase.FieldStatus status, out double timestamp)
        {
            lock (_sync)
            {
                field = _field;
                status = _fieldStatus;
                timestamp = _timestamp;
            }

            return (int)0;
        }

        int IInstrument.GetPressureEx(out double pressure, out int units, out double timestamp)
        {
            lock (_sync)
            {
                pressure = _pressure;
                units = _pressureUnits;
                timestamp = _timestamp;
            }

            return (int)0;
        }

        int IInstrument.GetChamberEx(out QDInstrumentBase.ChamberStatus status, out double timestamp)
        {
            lock (_sync)
            {
                status = _chamberStatus;
                timestamp = _timestamp;
            }

            return (int)0;
        }

        /// <summary>
        /// Only records the request; the instrument receives it on the next Tick, up to half a
        /// second later, or after the initial two-second wait.
        /// </summary>
        int IInstrument.SetTemperature(double temp_sp, double rate, QDInstrumentBase.TemperatureApproach mode)
        {
            lock (_sync)
            {
                _setTemperature = temp_sp;
                _setTemperatureRate = rate;
                _setTemperatureApproach = mode;
                setTemperatureTriggered = true;
            }

            return (int)0;
        }

        int IInstrument.SetField(double field_sp, double rate, QDInstrumentBase.FieldApproach approach, QDInstrumentBase.FieldMode mode)
        {
            lock (_sync)
            {
                _setField = field_sp;
                _setFieldRate = rate;
                _setFieldApproach = approach;
                _setFieldMode = mode;
                setFieldTriggered = true;
            }

            return (int)0;
        }

        int IInstrument.SetChamber(QDInstrumentBase.ChamberCommand code)
        {
            lock (_sync)
            {
                _chamberCommand = code;
                _chamberCommandTriggered = true;
            }

            return (int)0;
        }

        int IInstrument.GetTempLimits(out double minTemp, out double maxTemp, out double minRate, out double maxRate)
        {
            minTemp = temp_minTemp;
            maxTemp = temp_maxTemp;
            minRate = temp_minRate;
            maxRate = temp_maxRate;
            return 0;
        }

        int IInstrument.GetMagnetLimits(out double maxField, out double minRate, out double maxRate)
        {
            maxField = field_maxField;
            minRate = field_minRate;
            maxRate = field_maxRate;
            return 0;
        }

        /// <summary>
        /// Reports the last requested setpoint, whether or not Tick has sent it yet. Mode is always
        /// 0, and before any SetTemperature call all values are 0.
        /// </summary>
        int IInstrument.GetTemperatureSetpoint(out double temperature, out double rate, out int mode)
        {
            lock (_sync)
            {
                temperature = _setTemperature;
                rate = _setTemperatureRate;
                mode = 0;
            }

            return (int)0;
        }

        #endregion IInstrument Interface

        // IDisposable implementation
        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// Only signals cancellation and does not wait. A Tick already running finishes, and the
        /// loop stops when it next checks the token.
        /// </summary>
        public void Cleanup()
        {
            tokenSource.Cancel();
        }

        /// <summary>
        /// An exception from Tick is ignored for that Tick, and the loop tries again on the
        /// next one.
        /// </summary>
        protected void Service()
        {
            // A cancellation that arrives after the task starts but before this check throws here
            // and ends the task before the two-second wait.
            ct.ThrowIfCancellationRequested();
            Thread.Sleep(2000);

            try
            {
                while (true)
                {
                    // The token is checked once per pass, so stopping can take up to one Tick plus
                    // 500 ms.
                    if (ct.IsCancellationRequested) break;
                    try
                    {
                        Tick();
                    }
                    catch (Exception)
                    {
                        // Try again on the next Tick
                    }
                    Thread.Sleep(500);
                }
            }
            catch (Exception)
            {
                //Do nothing
            }
        }

        /// <summary>
        /// Pending commands go out first, in the order chamber, temperature, field, and the
        /// readings are taken afterwards in the same pass. A flag is cleared only after its call
        /// returns normally. If a call throws, its flag stays set, the command is resent on the
        /// next Tick, and the rest of this Tick is skipped.
        /// </summary>
        protected void Tick()
        {
            lock (_sync)
            {
                if (_chamberCommandTriggered)
                {
                    theInstrument.SetChamber(_chamberCommand);
                    _chamberCommandTriggered = false;
                }
                if (setTemperatureTriggered)
                {
                    theInstrument.SetTemperature(_setTemperature, _setTemperatureRate, _setTemperatureApproach);
                    setTemperatureTriggered = false;
                }
                if (setFieldTriggered)
                {
                    theInstrument.SetField(_setField, _setFieldRate, _setFieldApproach, _setFieldMode);
                    setFieldTriggered = false;
                }
                // Only this read updates _timestamp, the value that all four cached getters
                // report; the field, chamber and pressure reads leave it unchanged.
                theInstrument.GetTemperatureEx(ref _temperature, ref _temperatureStatus, ref _timestamp);
                theInstrument.GetField(ref _field, ref _fieldStatus);
                theInstrument.GetChamber(ref _chamberStatus);
                theInstrument.GetPressure(ref _pressure, ref _pressureUnits);
            }
        }
    }
}
