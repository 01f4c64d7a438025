/*
 * Declares the modes and states a dilatometer module reports, a module contract whose reads each
 * give a value and a timestamp through out parameters with a bool result, and a provider of
 * instruments.
 */
using DilCapture.Interfaces;

namespace DilatometerOptionController.Hardware
{
    enum AcquisitionMode
    {
        /// <summary>
        /// Numbering starts at 1, so Standard is 2 and zero is no named mode.
        /// </summary>
        Coarse = 1,
        Standard
    }

    enum DilatometerPIDStatus
    {
        Off,
        Stable,
        /// <summary>
        /// Jumps to 5, so Near and Chasing take 5 and 6, the same numbers those states have in
        /// TemperatureStatus.
        /// </summary>
        Near = 5,
        Chasing,
        Unknown
    }

    enum PIDMode
    {
        Off,
        Standard,
        Fine,
        Unknown
    }

    enum ProbeState
    {
        Unplugged,
        Plugged_in,
        Unknown
    }

    interface IDilatometerModule
    {
        void InitModule(AcquisitionMode mode);
        bool GetDilPackedData( out DilPackedData data, out double timestamp );
        bool GetProbeState( out ProbeState state, out double timestamp );
        bool GetPIDMode( out PIDMode mode, out double timestamp );
    }

    interface IInstrumentProvider
    {
        IInstrument GetInstrument();
        IInstrument GetNewInstrument();
    }
}
