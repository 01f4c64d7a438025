/*
 * Adapts a QuantumDesign instrument connection to the IInstrument interface. The constructor
 * obtains a local instrument from the library factory for the loopback address on port 11000. Each
 * Get…Ex method passes temporaries by ref, converts status enums to int, copies the results into
 * its out parameters and returns the library's status code unchanged.
 */
using QuantumDesign.QDInstrument;
using QuantumDesign.QDInstrument.LocalQDInstrumentClasses;

namespace DilCapture
{
    class QDInstrument : Interfaces.IInstrument
    {
        public QDInstrument( QDInstrumentBase.QDInstrumentType instType )
        {
            // If the factory returns any type other than LocalQDInstrument, the cast throws
            // InvalidCastException.
            theInstrument = (LocalQDInstrument)QuantumDesign.QDInstrument.QDInstrumentFactory.GetQDInstrument( instType, false, "127.0.0.1", 11000 );

        }

        public int GetTemperatureEx(out double temperature, out int status, out double timestamp)
        {
            QDInstrumentBase.TemperatureStatus tempStatus = new QDInstrumentBase.TemperatureStatus();
            // Temporaries are needed because out parameters are unassigned and cannot be passed by
            // ref to the library call.
            double tempTemperature = 0.0;
            double tempTimestamp = 0.0;
            int statusInt = theInstrument.GetTemperatureEx( ref tempTemperature, ref tempStatus, ref tempTimestamp);
            // The enum is exposed as its integer value so that callers need no library types.
            status = (int)tempStatus;
            temperature = tempTemperature;
            timestamp = tempTimestamp;
            return statusInt;
        }

        public int GetFieldEx(out double field, out int status, out double timestamp)
        {
            QDInstrumentBase.FieldStatus fieldStatus = new QDInstrumentBase.FieldStatus();
            double tempField = 0.0;
            double tempTimestamp = 0.0;
            int statusInt = theInstrument.GetFieldEx(ref tempField, ref fieldStatus, ref tempTimestamp);
            field = tempField;
            status = (int)fieldStatus;
            timestamp = tempTimestamp;
            return statusInt;
        }

        public int GetPressureEx(out double pressure, out int units, out double timestamp)
        {
            double tempPressure = 0.0;
            int tempUnits = 0;
            double tempTimestamp = 0.0;
            // The pressure units already come back as an int, so no enum conversion is needed.
            int statusInt = theInstrument.GetPressureEx(ref tempPressure, ref tempUnits, ref tempTimestamp);
            pressure = tempPressure;
            units = tempUnits;
            timestamp = tempTimestamp;
            return statusInt;
        }

        public int GetChamberEx(out int status, out double timestamp)
        {
            QDInstrumentBase.ChamberStatus tempStatus = new QDInstrumentBase.ChamberStatus();
            double tempTimestamp = 0.0;
            int statusInt = theInstrument.GetChamberEx(ref tempStatus, ref tempTimestamp);
            status = (int)tempStatus;
            timestamp = tempTimestamp;
            return statusInt;
        }

        /// <summary>
        /// Dispose performs no cleanup of the instrument connection.
        /// </summary>
        public void Dispose()
        {
        }

        private readonly LocalQDInstrument theInstrument;
    }
}
