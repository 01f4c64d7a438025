/*
 * Runs a temperature scan as a state machine on a long-running task. The scan settles at the start
 * temperature, waits a settling time, opens a measurement region, ramps to the final temperature,
 * then stops the log and closes the region. StartMeasure launches the base class's Service on a
 * task. Setup and Tick override base hooks: Setup begins the approach to the start temperature,
 * and each Tick, under a lock on this object, advances the state. EndMeasure and AbortMeasure
 * share that state with Tick, and GetStatus turns it into status text.
 */
using DilatometerOptionController.Hardware;
using DilatometerOptionController.Records;
using DilatometerOptionController.Toolchains;
using QuantumDesign.QDInstrument;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DilatometerOptionController.Measurement
{

    class TempScan : MeasureBase
    {
        /// <summary>
        /// A temperature counts as reached only when it is stable and within 0.2 of the target, so
        /// 300.15 meets a target of 300 but 300.25 does not.
        /// </summary>
        const double tempPrecision = .2;

        enum TempScanState
        {
            idle,
            aborting,
            waitingForTemperature,
            waitingForTime,
            ramping,
            cleaningUp,
            complete
        };

        private readonly TempScanParams parms;
        private DateTime startTime;

        /// <summary>
        /// Starts as idle; Setup moves it to waitingForTemperature.
        /// </summary>
        private TempScanState state = TempScanState.idle;

        public TempScan(IInstrumentProvider _instrumentProvider, IDilatometerModule _dilMod, 
            IWidgetComm _widgetComm, TempScanParams _params, IViewManager viewManager, 
            IDOCErrorLogger logger) :base(_instrumentProvider, _dilMod, _widgetComm, viewManager, logger)
        {
            parms = _params;
            baseParms = _params;
            // The token source is created here, so the constructor must run before StartMeasure
            // takes its token.
            tokenSource = new CancellationTokenSource();
        }

        public override void StartMeasure()
        {
            ct = tokenSource.Token;

            // The task gets the same token, so a cancellation before it starts keeps it from
            // running.
            task = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
            task.Start();
        }

        public override void EndMeasure()
        {
            // Before the ramp starts, no region or view exists yet, so ending here only stops the
            // dilation log.
            if (state == TempScanState.waitingForTemperature || state == TempScanState.waitingForTime)
            {
                AbortDilationLog();
            }
            else
            {
                // A null status is retried once after 250 ms. If it is still null, the log is
                // stopped and the token cancelled, and the method returns without closing the
                // region.
                AcquisitionStatus status = widgetComm.GetStatus();
                if (status == null)
                {
                    Thread.Sleep(250);
                    status = widgetComm.GetStatus();
                    if (status == null)
                    {
                        AbortDilationLog();
                        tokenSource.Cancel();
                        return;
                    }
                }

                // The region's end time comes from the widget timestamp, taken before the 8-second
                // collection wait.
                region_end_time = status.timestamp;

                // Marks the end of the scan in the widget's data stream, matching the
                // TEMPSCANSTART event sent when the ramp begins.
                widgetComm.SendCommand("AddData {\"event\":\"TEMPSCANEND\"}");

                //Once we are supposed to be done, wait for more data to be collected before stopping
                Thread.Sleep(8000);
                AbortDilationLog();
                if (parms.StreamOnStart) viewManager.AbortView(viewName);
                tokenSource.Cancel();
                logger.LogError(new DOCError("Ending Scan", DOCError.ErrorSeverity.Informational), "EndMeasure");
                Thread.Sleep(5000);
                // Passes true here, where Tick passed false when it opened the region under the
                // same name.
                SetRegion(parms.Name, MeasurementRegion.RegionType.vsT, true);
            }
        }

        protected override void Setup()
        {
            StartDilationLog();
            using (var instrument = instrumentProvider.GetInstrument())
            {
                double minRate, maxRate, defaultRate, recommendedMaxRate;
                double ratetouse = parms.Temp_Rate;
                // A zero return from GetTempLimits means the call succeeded. In that case the
                // recommended maximum rate replaces Temp_Rate for the approach only; for example,
                // Temp_Rate 0.1 with a recommended maximum of 10 approaches at 10.
                if (instrument.GetTempLimits(out minRate, out maxRate, out defaultRate, out recommendedMaxRate) == 0)
                {
                    ratetouse = recommendedMaxRate;
                }
                // Temp_Mode is cast straight to the instrument's approach enum without a range
                // check.
                instrument.SetTemperature(parms.Temp_SP_Start, ratetouse, (QDInstrumentBase.TemperatureApproach)parms.Temp_Mode);
                Thread.Sleep(1000);
            }

            state = TempScanState.waitingForTemperature;
            // Clearing startingUp lets GetStatus report the real state instead of "starting up".
            startingUp = false;
        }

        public override MeasureStatus GetStatus()
        {
            if (startingUp) return new MeasureStatus(baseParms.Name, "starting up", 0, GetMeasurementTypeString(), baseParms, regionPath);
            // Stays "pending" whenever there is no widget or its process is not running.
            AcquisitionStatus widgetStatus = new AcquisitionStatus { status = AcquisitionStatus.CaptureStatus.pending };
            string msg = widgetStatus.status.ToString();
            if ((widgetComm != null) && (widgetComm.IsProcessRunning()))
            {
                widgetStatus = widgetComm.GetStatus();
                if (widgetStatus == null)
                {
                    // A null reply from the widget is shown as "unknown" rather than failing.
                    widgetStatus = new AcquisitionStatus { status = AcquisitionStatus.CaptureStatus.unknown };
                }
                msg = widgetStatus.status.ToString();
                // During the waiting, cleanup and abort states the state text replaces the
                // widget's status; while ramping, the widget's own status is shown.
                if (state == TempScanState.waitingForTemperature) msg = "waiting for temperature";
                else if (state == TempScanState.waitingForTime)
                {
                    msg = "waiting for time";
                }
                else if (state == TempScanState.cleaningUp) msg = "cleaning up";
                else if (state == TempScanState.aborting) msg = "aborting";
            }
            else
            {
                if (state == TempScanState.cleaningUp) msg = "cleaning up";
            }
            // countdown holds the last value computed by HasSettlingTimeElapsed.
            return new MeasureStatus(baseParms.Name, msg, countdown, GetMeasurementTypeString(), baseParms, regionPath);

        }

        protected override void Tick()
        {
            lock (this)
            {
                switch (state)
                {
                    // Aborting needs no action in a tick.
                    case TempScanState.aborting:
                        break;
                    case TempScanState.waitingForTemperature:
                        if (IsAtTemp(parms.Temp_SP_Start))
                        {
                            // The settling time is counted from the first tick that finds the
                            // start temperature reached.
                            startTime = DateTime.Now;
                            state = TempScanState.waitingForTime;
                        }
                        break;
                    case TempScanState.waitingForTime:
                        if (HasSettlingTimeElapsed())
                        {
                            var status = widgetComm.GetStatus();
                            if (status == null)
                            {
                                // With no widget status the state stays waitingForTime, so the
                                // next tick tries again.
                                break;
                            }
                            region_start_time = status.timestamp;
                            region_end_time = region_start_time + 1; //If the scan terminates early due to errors, we need to ensure that the region end > start
                            //create a region for the upcoming temperature ramping
                            parms.Name = SetRegion(parms.Name, MeasurementRegion.RegionType.vsT, false);

                            // When StreamOnStart is set, a view record covering only this region
                            // is stored under a name derived from parms.Name and then run.
                            if (parms.StreamOnStart)
                            {
                                viewName = IO.Utility.CreateValidFilename(parms.Name, viewManager.ProjectManager.HasViewRecord, "Temp Scan View");
                                ThermExpViewRecord viewRecord = new ThermExpViewRecord()
                                {
                                    name = viewName,
                                    analysisType = ViewRecord.AnalysisType.Absolute,
                                    measureRegionIds = new string[] { parms.Name },
                                    streamStartingAt = parms.Name,
                                    cellCalibrationVersionID = viewManager.GetCurrentCellCalPath(),
                                    probeCalibrationVersionID = viewManager.GetCurrentProbeCalPath()
                                };
                                viewManager.ProjectManager.SetViewRecord(viewName, viewRecord);
                                viewManager.RunView(viewName, true);
                            }

                            //Tell the widget that the temperature scan is starting
                            widgetComm.SendCommand("AddData {\"event\":\"TEMPSCANSTART\"}");

                            // The ramp to the final temperature uses Temp_Rate as given, not the
                            // recommended rate used for the approach.
                            using (var instrument = instrumentProvider.GetInstrument())
                            {
                                //start the temperature ramp
                                instrument.SetTemperature(parms.Temp_SP_Final, parms.Temp_Rate, (QDInstrumentBase.TemperatureApproach)parms.Temp_Mode);
                                Thread.Sleep(1000);
                            }

                            state = TempScanState.ramping;
                        }
                        break;
                    case TempScanState.ramping:
                        // Setting cleaningUp before EndMeasure makes it take the full path that
                        // closes the region. That path holds the lock for about 13 seconds of
                        // sleeps, so ticks and aborts wait meanwhile.
                        if (IsAtTemp(parms.Temp_SP_Final))
                        {
                            state = TempScanState.cleaningUp;
                            EndMeasure();
                            state = TempScanState.complete;
                        }
                        break;
                }
            }
        }

        public override void AbortMeasure()
        {
            lock (this)
            {
                // An abort during ramping switches to cleaningUp so EndMeasure closes the region.
                // An abort while waiting keeps the state, so EndMeasure only stops the log.
                if (state == TempScanState.ramping || state == TempScanState.waitingForTemperature || state == TempScanState.waitingForTime)
                {
                    if (state == TempScanState.ramping) state = TempScanState.cleaningUp;
                    EndMeasure();
                    tokenSource.Cancel();
                }
                // Any abort, including one while idle, leaves the scan complete.
                state = TempScanState.complete;
            }
        }

        private bool IsAtTemp(double target_temp)
        {
            using (var instrument = instrumentProvider.GetInstrument())
            {
                double temp;
                QDInstrumentBase.TemperatureStatus status;
                double setpt;
                // A nonzero return from GetTemperatureEx is treated as not at temperature.
                if (instrument.GetTemperatureEx(out temp, out status, out setpt) == 0)
                {
                    if (status == QDInstrumentBase.TemperatureStatus.Stable && Math.Abs(temp - target_temp) < tempPrecision) return true;
                }
            }
            return false;
        }
        private bool HasSettlingTimeElapsed()
        {
            double elapsed = (DateTime.Now - startTime).TotalSeconds;
            // The cast truncates, so a Settle_Time of 60 with 45.7 seconds elapsed gives a
            // countdown of 14.
            countdown = (long)(parms.Settle_Time - elapsed);
            return elapsed >= parms.Settle_Time;
        }

        protected override string GetMeasurementTypeString()
        {
            return "Temperature Scan";
        }
    }
}
