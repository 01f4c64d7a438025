using System;
using System.Runtime.InteropServices;

namespace DilCapture
{
    enum CaptureStatus { starting_up, running, paused }
    enum DilCommand { None, Abort, Pause, Resume, GetStatus, AddData, Invalid }
    /// <summary>
    /// Two 32-bit fields then five doubles starting at offset 8: 48 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)] //Must be packed to conform data element size to pdo element size
    struct DilPackedData
    {
        public UInt32 module_time;
        public UInt32 cycle_count;
        public Double tap_imbal;
        public Double coarse_imbal;
        public Double fine_imbal;
        public Double adc_imbal;
        public Double th_res;
    }
    struct TempData { public double temp; public int state; } //3+ Temperature state from instrument
    struct FieldData { public double field; public int state;} //3+ Field state from instrument
    struct PressureData { public double pressure; public int units; } //3+ pressure (tof) + status
    enum WaitingState { NotWaiting, WaitingForSocketResponse, WaitingForCommandLineResponse }
    /// <summary>
    /// Powers of two, so triggers combine with |.
    /// </summary>
    [Flags] public enum WriteTrigger { Time = 1, TimeFull = 2, DataChanged = 4, Always = 8 };
    [Flags] public enum ReadTrigger { Time = 1, Always = 4 };
}
