/*
 * Implements IInstrument with fixed readings. Every query returns 0 with zero status and
 * timestamp, the temperature is always 300.0 and the other values are zero. Dispose does nothing.
 */
namespace DilCapture
{
    class SimInstrument : Interfaces.IInstrument
    {
        public int GetTemperatureEx(out double temperature, out int status, out double timestamp)
        {
            // Because every value is constant, items that read from this class see identical
            // consecutive readings.
            temperature = 300.0;
            status = 0;
            timestamp = 0.0;
            return 0;
        }

        public int GetFieldEx(out double field, out int status, out double timestamp)
        {
            field = 0.0;
            status = 0;
            timestamp = 0.0;
            return 0;
        }

        public int GetPressureEx(out double pressure, out int units, out double timestamp)
        {
            pressure = 0.0;
            units = 0;
            timestamp = 0.0;
            return 0;
        }

        public int GetChamberEx(out int status, out double timestamp)
        {
            status = 0;
            timestamp = 0.0;
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
