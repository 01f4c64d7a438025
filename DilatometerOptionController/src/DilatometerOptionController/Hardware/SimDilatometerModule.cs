/*
 * Simulated dilatometer module. Initialization does nothing, and every query reports success at
 * timestamp 0 with an empty data record, Fine PID mode and a plugged-in probe, so the rest of the
 * program sees a ready probe without any CAN bus.
 */
namespace DilatometerOptionController.Hardware
{
    internal class SimDilatometerModule : IDilatometerModule
    {
        void IDilatometerModule.InitModule(AcquisitionMode mode)
        {
        }

        bool IDilatometerModule.GetDilPackedData(out DilPackedData data, out double timestamp)
        {
            data = new DilPackedData();
            timestamp = 0;
            return true;
        }

        bool IDilatometerModule.GetPIDMode(out PIDMode mode, out double timestamp)
        {
            mode = PIDMode.Fine;
            timestamp = 0;
            return true;
        }

        bool IDilatometerModule.GetProbeState(out ProbeState state, out double timestamp)
        {
            state = ProbeState.Plugged_in;
            timestamp = 0;
            return true;
        }
    }
}
