/*
 * Wraps a dilatometer module so that status reads and calibration settings go to a polled data
 * store, while chamber-open, chamber-close and go-to-room-temperature commands run on one
 * long-running background task that holds a single instrument from the provider. A request method
 * posts an operation code under sync, then polls every 100 ms until the service loop sets complete
 * or the task has ended. The loop picks up the pending code about every 500 ms, runs the matching
 * instrument call while still holding sync, stores its success in result, and resets the code.
 * Dispose disposes the data store and cancels the token, which ends the loop.
 */
using DilCapture.Interfaces;
using MELSADEX;
using Newtonsoft.Json;
using BRIRIREX.Logger.Interfaces;
using PelroZo.QDInstrument;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DilatometerOptionController.Hardware
{
    internal class DilatometerSystem : IDilatometerSystem, IDisposable
    {
        #region IDilatometerSystem members

        public IDilatometerModule Module { get; private set; }
        private readonly object sync = new object();
        private readonly object requestSync = new object();

        /// <summary>
        /// Built from the module, timestamp provider, instrument provider and logger; every status
        /// read and calibration setter here is forwarded to it.
        /// </summary>
        private readonly PolledDataStore dataStore;
        protected CancellationToken ct;

        /// <summary>
        /// Pending operation, written by the request methods and read and reset by Service, always
        /// under sync; nothing means there is no work.
        /// </summary>
        private DCSOperations ops = DCSOperations.nothing;
        /// <summary>
        /// Cleared by a requester before it posts and set by Service once the operation has run;
        /// result then holds that operation's success.
        /// </summary>
        private bool complete = false;
        private bool result = false;
        private readonly IInstrumentProvider instrumentProvider;

        private Task task;
        private CancellationTokenSource tokenSource;

 
        public DilatometerSystem(IInstrumentProvider _instrumentProvider, IDilatometerModule dilatometer, ITimestampProvider tsProvider, IDOCErrorLogger logger)
        {
            Module = dilatometer;
            instrumentProvider = _instrumentProvider;
            dataStore = new PolledDataStore(dilatometer, tsProvider, instrumentProvider, logger);

            // start the task for handling move requests and operations
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            task = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
            task.Start();
        }

        public void Dispose()
        {
            dataStore.Dispose();
            tokenSource.Cancel();
        }

        //thread loop for executing asynchronous commands
        protected void Service()
        {
            // If cancellation came before the task started, this throws and the task ends, so any
            // waiting request returns false.
            ct.ThrowIfCancellationRequested();

            try
            {
                // Obtained once and disposed when the loop exits, whether by break or by
                // exception.
                using (IInstrument instrument = instrumentProvider.GetInstrument())
                {
                    while (true)
                    {
                        //exit on cancel
                        var cancel = ct.WaitHandle;
                        if (ct.IsCancellationRequested)
                            break;

                        // See if there are any commands that have arrived since we last checked.

                        lock (sync)
                        {
                            // The instrument call runs inside the lock, so a request that posts a
                            // new code blocks until the current call returns.
                            switch (ops)
                            {
                                case DCSOperations.roomTemp:
                                    result = GoToRoomTemperatureTask(instrument);
                                    complete = true;
                                    break;
                                case DCSOperations.open:
                                    result = OpenChamberTask(instrument);
                                    complete = true;
                                    break;
                                case DCSOperations.close:
                                    result = CloseChamberTask(instrument);
                                    complete = true;
                                    break;
                                default:
                                    break;
                            }
                            ops = DCSOperations.nothing;                            
                        }
                        
                        // Waits up to 500 ms but wakes at once on cancellation, so a posted
                        // request can take up to half a second to be picked up.
                        cancel.WaitOne(500);
                    }
                }
            }
            catch (Exception )
            {
            }
        }

        public void SetTemperatureInterpolation(ITableInterpolation interpTable)
        {
            dataStore.TableInterp = interpTable;
        }

        public void ClearTableInterpolation()
        {
            // Null removes the interpolation table from the data store.
            dataStore.TableInterp = null;
        }

        private enum DCSOperations
        {
            roomTemp = 0,
            open = 1,
            close = 2,
            nothing = 3
        }

        public DilData GetStatusRecord(double maxAgeInSecs)
        {
            return dataStore.GetData(maxAgeInSecs, false);
        }

        public void SetCellConstant(double cellConstant)
        {
            dataStore.SetCellConstant(cellConstant);
        }


        public void SetSampleLength(double sampleLength)
        {
            dataStore.SetSampleLength(sampleLength);
        }

        public void SetSlotMultiplier(int slotMultiplier)
        {
            // Only -1 and 1 are passed on; any other value is ignored without error.
            if ((slotMultiplier == -1) || (slotMultiplier == 1))
            {
                dataStore.SetSlotMultiplier(slotMultiplier);
            }
        }

        public Dictionary<string, string> GetChamberStatus()
        {
            Dictionary<string, string> results = new Dictionary<string, string>();
            // Asks for data at most 0.5 s old.
            var currData = dataStore.GetData(0.5, true);
            // Moving states are split: Holding and Seeking report closed, MovingAndHolding reports
            // closing, and any unlisted status reports unknown.
            switch (currData.chamber_status)
            {
                case QDInstrumentBase.ChamberStatus.Unknown:
                case QDInstrumentBase.ChamberStatus.Error:
                    results["Chamber"] = "unknown";
                    break;
                case QDInstrumentBase.ChamberStatus.AtMaximumUp:
                case QDInstrumentBase.ChamberStatus.Open:
                    results["Chamber"] = "open";
                    break;
                case QDInstrumentBase.ChamberStatus.IdleNotSet:
                case QDInstrumentBase.ChamberStatus.Closed:
                case QDInstrumentBase.ChamberStatus.AtMaximumDown:
                case QDInstrumentBase.ChamberStatus.Holding:
                case QDInstrumentBase.ChamberStatus.Seeking:
                    results["Chamber"] = "closed";
                    break;
                case QDInstrumentBase.ChamberStatus.Closing:                
                case QDInstrumentBase.ChamberStatus.MovingAndHolding:
                    results["Chamber"] = "closing";
                    break;
                default:
                    results["Chamber"] = "unknown";
                    break;
            }

            var temp_status = currData.base_temperature_status;            
            if (temp_status == QDInstrumentBase.TemperatureStatus.Stable)
            {                
                var base_temp = currData.base_temperature;
                // The band 295 to 305 is inclusive; a stable base temperature of 300.4 gives
                // atRoomTemp, 306 gives notRoomTemp.
                if (base_temp >= 295 && base_temp <= 305)
                    results["Temperature"] = "atRoomTemp";
                else
                    results["Temperature"] = "notRoomTemp";
            }
            else if (temp_status == QDInstrumentBase.TemperatureStatus.Waiting || temp_status == QDInstrumentBase.TemperatureStatus.Tracking || temp_status == QDInstrumentBase.TemperatureStatus.Drifting)
            {                
                // While the temperature is still moving, the setpoint is checked instead; Tracking
                // toward 300 gives seekingRoomTemp.
                var setpoint = currData.temperature_setpoint;
                if (setpoint >= 295 && setpoint <= 305)
                    results["Temperature"] = "seekingRoomTemp";
                else
                    results["Temperature"] = "notRoomTemp";
            }
            else
            {
                results["Temperature"] = "notRoomTemp";
            }


            return results;
        }
        #endregion



        #region Close Chamber
        public bool CloseChamber()
        {
            lock (requestSync)
            {
                // Locks are always taken as requestSync then sync, the same order in all three
                // request methods.
                lock (sync)
                {
                    complete = false;
                    ops = DCSOperations.close;
                }

                // Returns after the service loop has run this request, or once the loop has ended,
                // checking every 100 ms.
                while (!complete && !task.IsCompleted)
                    Thread.Sleep(100);

                // Returns false if the task ended before running this request, since complete is
                // then still false.
                return complete && result;
            }

        }

        private bool CloseChamberTask(IInstrument instrument)
        {
            // A zero return from SetChamber counts as success; closing uses Maximum_Down.
            return instrument.SetChamber(QDInstrumentBase.ChamberCommand.Maximum_Down) == 0;            
        }
        #endregion

        #region Open Chamber       

        /// <summary>
        /// Uses the same post-and-poll handshake as CloseChamber.
        /// </summary>
        public bool OpenChamber()
        {
            lock (requestSync)
            {
                lock (sync)
                {
                    complete = false;
                    ops = DCSOperations.open;
                }

                while (!complete && !task.IsCompleted)
                    Thread.Sleep(100);

                return complete && result;
            }

        }

        private bool OpenChamberTask(IInstrument instrument)
        {
            // The chamber is opened with the Maximum_Up command.
            return instrument.SetChamber(QDInstrumentBase.ChamberCommand.Maximum_Up) == 0;            
        }
        #endregion

        #region go to room temp
        public bool GoToRoomTemperature()
        {
            lock (requestSync)
            {
                lock (sync)
                {
                    complete = false;
                    ops = DCSOperations.roomTemp;
                }

                while (!complete && !task.IsCompleted)
                    Thread.Sleep(100);

                return complete && result;
            }
   
        }

        private bool GoToRoomTemperatureTask(IInstrument instrument)
        {
            // The setpoint of 300 lies in the middle of the 295 to 305 band used by
            // GetChamberStatus, so once stable the chamber reports atRoomTemp.
            return instrument.SetTemperature(300, 20, QDInstrumentBase.TemperatureApproach.Fast_Settle) == 0;          
        }
        #endregion
    }
}
