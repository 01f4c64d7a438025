/*
 * Holds the instrument's temperature and magnet limits, which MeasurementManager fills once from
 * the instrument. The setters are private and nothing reassigns them after the constructor, so the
 * values stay fixed.
 */
using DilatometerOptionController.Measurement;

namespace DilatometerOptionController {
    internal class TemperatureLimits {
        public TemperatureLimits(double minTemp, double maxTemp, double minRate, double maxRate) {
            MinTemp = minTemp;
            MaxTemp = maxTemp;
            MinRate = minRate;
            MaxRate = maxRate;
        }
        public double MinTemp { get; private set; }
        public double MaxTemp { get; private set; }
        public double MinRate { get; private set; }
        public double MaxRate { get; private set; }
    }

    /// <summary>
    /// Carries only a maximum field, with no minimum, plus the rate range.
    /// </summary>
    internal class MagnetLimits {
        public MagnetLimits(double maxField, double minRate, double maxRate)
	    {
            MaxField = maxField;
            MinRate = minRate;
            MaxRate = maxRate;
        }
        public double MaxField { get; private set; }
        public double MinRate { get; private set; }
        public double MaxRate { get; private set; }
    }
}
