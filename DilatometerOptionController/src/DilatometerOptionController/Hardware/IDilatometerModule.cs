namespace DilatometerOptionController.Hardware
{
    /// <summary>
    /// Constructor for class DilatometerModule handles the CANBus communication reporting out measured data and
    /// setting up the digitizer modules.
    /// </summary>
    internal interface IDilatometerModule
    {
        void InitModule(AcquisitionMode mode);
        /// <summary>
        /// The Get methods return false when no value was read; callers should then ignore the out
        /// values.
        /// </summary>
        bool GetDilPackedData(out DilPackedData data, out double timestamp);
        bool GetPIDMode(out PIDMode mode, out double timestamp);
        bool GetProbeState(out ProbeState state, out double timestamp);
    }
}
