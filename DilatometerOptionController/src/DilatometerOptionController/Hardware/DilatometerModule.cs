using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using BRIRIREX.CANBus.Interfaces;

namespace DilatometerOptionController.Hardware
{
    /// <summary>
    /// Constructor for class DilatometerModule handles the CANBus commuication reporting out measured data and
    /// setting up the digitizer modules.
    /// </summary>
    internal class DilatometerModule : IDilatometerModule
    {
        // ReSharper disable once InconsistentNaming
        private readonly BRIRIREX.CANBus.Interfaces.ICANBus canBus;
        private const int msSetupTimeout = 60000; //Time-out while waiting for module calibration
        private const int msLongTimeout = 100000000; //About 28 hours
        private readonly ushort node;
        private string revision;
        private bool alphaBoard = true; //Assume it's an alpha board until otherwise determined.

        /// <summary>
        /// Node 28 is fixed. If the revision read fails, alphaBoard stays true.
        /// </summary>
        public DilatometerModule(ICANBus _canBus)
        {
            canBus = _canBus;
            node = 28;

            try
            {
                double timestamp;
                // Object 0x1009 is the CANopen manufacturer hardware version string. Any revision
                // without "A0" counts as a non-alpha board.
                canBus.ReadSDO(node, 0x1009, 0, out revision, out timestamp);
                if (!revision.Contains("A0")) alphaBoard = false;
            }
            catch (Exception) { }

            //Start a task that initializes the module in case it's running/idle.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            CancellationToken ct = tokenSource.Token;
            // Runs Init in the background so construction does not wait for InitModule, which
            // sleeps at least 8 seconds and may poll far longer.
            Task task = new Task(Init, tokenSource.Token, TaskCreationOptions.LongRunning);
            task.Start(TaskScheduler.Default);
        }

        /// <summary>
        /// On an alpha board GetProbeState leaves the state Unknown, so this automatic init only
        /// runs on later boards.
        /// </summary>
        private void Init()
        {
            ProbeState probeState;
            double timestamp;
            GetProbeState(out probeState, out timestamp);
            if (probeState == ProbeState.Plugged_in)
            {
                InitModule(AcquisitionMode.Standard);
            }
        }

        /// <summary>
        /// Blocks the caller: a 5 s settle, then up to 60 s for the calibration request to read
        /// back 1, a 3 s recovery, and offset polling bounded only by msLongTimeout. Throws
        /// TimeoutException when either limit passes.
        /// </summary>
        public void InitModule(AcquisitionMode mode)
        {
            canBus.SetOperational((byte)node);
            
            try
            {
                canBus.WriteSDO(node, 0x6180, 3, (byte)0);     // Turn OFF Calibration LED indicator
            }
            catch (Exception) { }

            canBus.WriteSDO(node, 0x6100, 1, (byte)0);       // start_compstat - for status LED indicator
            canBus.WriteSDO(node, 0x6100, 3, (float)0.5);    // period
            canBus.WriteSDO(node, 0x6100, 4, 0.0f);
            canBus.WriteSDO(node, 0x6100, 2, (byte)1);       // enable_compstat - start producing values
            canBus.WriteSDO(node, 0x6130, 1, (byte)mode);    // AcquisitionMode
            canBus.WriteSDO(node, 0x6150, 1, (byte)3);       // gainFine     - Initial condition
            canBus.WriteSDO(node, 0x6161, 7, (byte)1);       // remove offsetFine
            canBus.WriteSDO(node, 0x6160, 1, (byte)3);

            //Delay here to let module run through calibration cycle.
            Thread.Sleep(5000); //Wait 5 seconds

            // Initiate calibration
            canBus.WriteSDO(node, 0x6130, 3, (byte)1);    // Fine Calibration Request
            
            // Monitor operation
            long rval;
            double ts;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            do
            {
                // Note: Due to skipped frames during calibration, this call may fail a few times. Ignore those errors.
                canBus.ReadSDO(node, 0x6130, 3, out rval, out ts);
                Thread.Sleep(100);
                if (sw.ElapsedMilliseconds > msSetupTimeout) throw new TimeoutException();
            } while (rval != 1);

            // Note: The CAN bus may have lost module connection, due to USB bus reset flooding the USB 100ms request polling buffer.
            Thread.Sleep(3000); // Give the lower-levels 3 seconds to recover.
            sw.Restart();
            // Go until the offset is below 6.3mV
            do
            {
                sbyte offset;
                canBus.ReadSDO(node, 0x6100, 1, out offset, out ts);
                Thread.Sleep(100);
                if (sw.ElapsedMilliseconds > msLongTimeout) throw new TimeoutException();
                // Widened to int first, since Math.Abs on an sbyte of -128 throws OverflowException.
                rval = Math.Abs((int)offset);
            } while (rval > 63);

            // Resume Acquisition - Repeat, until module acknowledges.
            sw.Restart();
            // The write is retried every 300 ms for up to 60 s, and the first success ends the
            // loop.
            do
            {
                try
                {
                    canBus.WriteSDO(node, 0x6130, 1, (byte) mode);
                    break;
                }
                catch (Exception)
                {
                    if (sw.ElapsedMilliseconds > msSetupTimeout) throw new TimeoutException();
                    Thread.Sleep(300);
                }
            } while (true);

            // Set only after every step succeeds. Until then, data and PID reads return false.
            moduleInitialized = true;
        }

        private bool moduleInitialized = false;
        /// <summary>
        /// On false, data is a default DilPackedData and timestamp is zero.
        /// </summary>
        public bool GetDilPackedData(out DilPackedData data, out double timestamp)
        {
            bool result = true;
            data = new DilPackedData();
            timestamp = 0;
            if (!moduleInitialized) return false;
            try
            {
                canBus.ReadSDO(node, 0x6200, 1, out data, out timestamp);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        public bool GetPIDMode(out PIDMode mode, out double timestamp)
        {
            mode = PIDMode.Unknown;
            timestamp = 0;
            if (!moduleInitialized) return false;
            byte val;
            bool result = false;
            try
            {
                // result is true only when ReadSDO returns 0. Enum.Parse on the numeric text also
                // accepts values not defined in PIDMode.
                result = (canBus.ReadSDO(node, 0x6130, 1, out val, out timestamp) == 0);
                mode = (PIDMode) Enum.Parse(typeof (PIDMode), val.ToString());
            }
            catch (Exception)
            {
                timestamp = 0;
                mode = PIDMode.Unknown;
            }

            return result;
        }


        public bool GetProbeState(out ProbeState state, out double timestamp)
        {
            state = ProbeState.Unknown;
            timestamp = 0;

            // Alpha boards are not queried. The call succeeds with state Unknown and the bus clock
            // as timestamp.
            if (alphaBoard)
            {
                timestamp = canBus.GetTime();
                return true;
            }
            else
            {
                byte val;
                bool result = false;
                try
                {
                    result = (canBus.ReadSDO(node, 0x6222, 1, out val, out timestamp) == 0);
                    if (result) state = (ProbeState) Enum.Parse(typeof (ProbeState), val.ToString());
                }
                catch (Exception)
                {
                    timestamp = 0;
                }

                return result;
            }
        }
    }
}
