/*
 * Sweeps the magnet from a start field to a final field while the dilatometer capture runs. Setup
 * starts the capture and sends the magnet to the start field. Tick, run every half second by the
 * base loop, then steps through a state machine: wait for the magnet to hold at the start field,
 * wait the settle time, record the region start, optionally open a live view and command the final
 * field, then wait to hold at the final field and call EndMeasure. Tick and AbortMeasure both lock
 * the instance, so an abort waits for a running tick to finish.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DilCapture.Interfaces;

using DilatometerOptionController.Hardware;
using DilatometerOptionController.Records;
using DilatometerOptionController.Toolchains;
using DilatometerOptionController.IO.Project;
using DilatometerOptionController.IO;

namespace DilatometerOptionController.Measurement {
    internal class FieldScan : MeasureBase {

        /// <summary>
        /// Tick has no case for idle, cleaningUp or complete, so in those states a tick does
        /// nothing.
        /// </summary>
        private enum FieldScanState {
            idle,
            waitingForField,
            waitingForTime,
            ramping,
            cleaningUp,
            complete
        }

        const double fieldPrecision = 50; // how fine we're going to call we're at the setpoint. In Oe
        readonly FieldScanParams parms;

        FieldScanState state = FieldScanState.idle;

        /// <summary>
        /// Set when the magnet first holds at the start field; HasSettlingTimeElapsed measures the
        /// settle time from it.
        /// </summary>
        DateTime startTime;

        public FieldScan(IInstrumentProvider _instrumentProvider, IDilatometerModule _dilMod, IWidgetComm _widgetComm, FieldScanParams _params
            , IViewManager viewManager, IDOCErrorLogger logger) : base(_instrumentProvider, _dilMod, _widgetComm, viewManager, logger) {
            this.parms = _params;
            this.baseParms = _params;
            this.tokenSource = new CancellationTokenSource();
        }

        public override void StartMeasure() {
            this.ct = tokenSource.Token;
            this.task = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
            this.task.Start();
        }

        public override void EndMeasure() {
            // Before the ramp starts no region exists yet, so only the capture is stopped and
            // nothing is saved; AbortMeasure cancels the token after this returns.
            if ( state == FieldScanState.waitingForField || state == FieldScanState.waitingForTime ) {
                AbortDilationLog();
                return;
            }
            var status = widgetComm.GetStatus();
            // Retries once after 250 ms. If the capture still gives no status, the log is stopped
            // and the loop cancelled, and no region is saved.
            if ( status == null ) { 
                Thread.Sleep(250);
                status = widgetComm.GetStatus();
                if ( status == null ) {
                    AbortDilationLog();
                    tokenSource.Cancel();
                    return;
                }
            }
            region_end_time = status.timestamp;
            widgetComm.SendCommand("AddData {\"event\":\"FIELDSCANEND\"}");
            System.Threading.Thread.Sleep(8000);  // long delay to make sure we get some scale data beyond the last sensor data
            AbortDilationLog();
            if ( parms.StreamOnStart ) viewManager.AbortView(viewName);
            tokenSource.Cancel();
            // A further wait after cancelling, before the region with its final end timestamp is
            // saved to file.
            System.Threading.Thread.Sleep(5000);
            // parms.Name here is the unique region name that Tick stored at ramp start.
            SetRegion(parms.Name, MeasurementRegion.RegionType.vsH);
        }

        protected override void Setup() {
            StartDilationLog();
            using(var instrument = instrumentProvider.GetNewInstrument()) {
                double min, max, rate;
                // Field_Rate is the fallback when the magnet limits cannot be read.
                double setrate = parms.Field_Rate;
                if ( instrument.GetMagnetLimits(out max, out min, out rate) == 0 ) setrate = rate; // if the limits are available, approach the start field at the maximum rate
                instrument.SetField(parms.Field_SP_Start, setrate, (QuantumDesign.QDInstrument.QDInstrumentBase.FieldApproach) parms.Approach, (QuantumDesign.QDInstrument.QDInstrumentBase.FieldMode) parms.Field_Mode);
                Thread.Sleep(1000);
                instrument.Dispose();
            }

            // From here Tick drives the scan, and clearing startingUp makes GetStatus report real
            // status instead of starting up.
            state = FieldScanState.waitingForField;
            startingUp = false;
        }

        public override MeasureStatus GetStatus() {
            if( startingUp ) return new MeasureStatus(this.baseParms.Name,"starting up",0,GetMeasurementTypeString(),baseParms,regionPath);

            var stat = new AcquisitionStatus{status = AcquisitionStatus.CaptureStatus.pending};
            string s = stat.status.ToString();
            // While the capture runs, the waiting and cleaning states replace the capture status
            // text; when it does not run, only cleaning up replaces the default pending.
            if( widgetComm != null && widgetComm.IsProcessRunning() ) {
                stat = widgetComm.GetStatus();
                if ( stat==null ) {
                    stat = new AcquisitionStatus {status = AcquisitionStatus.CaptureStatus.unknown};
                }
                s = stat.status.ToString();

                if ( state == FieldScanState.waitingForField ) s = "waiting for field";
                else if ( state == FieldScanState.waitingForTime ) {
                    s = "waiting for time";
                }else if ( state == FieldScanState.cleaningUp ) s = "cleaning up";
            } else if ( state == FieldScanState.cleaningUp ) s = "cleaning up";
            
            // countdown carries the settle seconds left, as last computed by
            // HasSettlingTimeElapsed.
            var rstat = new MeasureStatus(this.baseParms.Name,s,countdown,GetMeasurementTypeString(),baseParms,regionPath);
            return rstat;
        }

        // ************************** Service Methods ***********************************
        protected override void Tick() {
            lock(this) {
                switch(state) {
                    case FieldScanState.waitingForField: // wait until we are at the start setpoint and start the log capture widget
                        if ( IsAtField(parms.Field_SP_Start)) {
                            // The settle timer starts at the first tick on which the magnet holds
                            // at the start field.
                            startTime = DateTime.Now;
                            state = FieldScanState.waitingForTime;
                        }
                        break;
                    case FieldScanState.waitingForTime: // wait for the settling time for the start field to pass, then start the ramp
                        if ( HasSettlingTimeElapsed() ) {

                            var status = widgetComm.GetStatus();
                            // Without a capture timestamp the state stays waitingForTime, so the
                            // next tick retries; the settle check passes again at once.
                            if ( status == null ) break;

                            region_start_time = status.timestamp;
                            // Placeholder end until EndMeasure records the real end.
                            region_end_time = region_start_time + 1;
                            // Registers the region without saving to file and replaces parms.Name
                            // with the unique region name, which the view record and EndMeasure
                            // then use.
                            parms.Name = SetRegion(parms.Name, MeasurementRegion.RegionType.vsH,false);

                            widgetComm.SendCommand("AddData {\"event\":\"FIELDSCANSTART\"}");
                            if ( parms.StreamOnStart ) {
                                var viewrec = new MagnetostrictionViewRecord() {
                                    name = parms.Name,
                                    analysisType = ViewRecord.AnalysisType.Absolute,
                                    measureRegionIds = new[] { parms.Name },
                                    streamStartingAt = parms.Name,
                                    cellCalibrationVersionID = viewManager.GetCurrentCellCalPath(),
                                    probeCalibrationVersionID = viewManager.GetCurrentProbeCalPath()
                                };
                                // The view file name gets its own " (n)" suffix if a view of that
                                // name exists, while the record's name field keeps parms.Name.
                                viewName = Utility.CreateValidFilename(parms.Name, viewManager.ProjectManager.HasViewRecord, "Field Scan View") ;
                                viewManager.ProjectManager.SetViewRecord(viewName, viewrec);
                                viewManager.RunView(viewName, true);
                            }
                            using(var instrument = instrumentProvider.GetNewInstrument()) {
                                // The ramp to the final field uses the requested Field_Rate,
                                // unlike the approach in Setup.
                                instrument.SetField(parms.Field_SP_Final, parms.Field_Rate, (QuantumDesign.QDInstrument.QDInstrumentBase.FieldApproach) parms.Approach, (QuantumDesign.QDInstrument.QDInstrumentBase.FieldMode) parms.Field_Mode);
                                instrument.Dispose();
                                Thread.Sleep(1000);
                            }
                            state = FieldScanState.ramping;
                        }
                        break;
                    case FieldScanState.ramping: // wait for the final set point, then end the measurement

                        if ( IsAtField(parms.Field_SP_Final)) {
                            // cleaningUp is set before EndMeasure so it skips its early return for
                            // the waiting states, and GetStatus shows cleaning up during its
                            // waits.
                            state = FieldScanState.cleaningUp;
                            EndMeasure();
                            state = FieldScanState.complete;
                        }
                        break;
                }
            }
        }

        public override void AbortMeasure() {
            lock(this) {
                // A ramping abort saves the region through EndMeasure's full path, while a waiting
                // abort only stops the capture. In idle, cleaningUp or complete nothing is ended,
                // and the state becomes complete either way.
                if ( state == FieldScanState.ramping || state == FieldScanState.waitingForField || state == FieldScanState.waitingForTime) {
                    if ( state == FieldScanState.ramping ) state = FieldScanState.cleaningUp;
                    EndMeasure();
                    tokenSource.Cancel();
                }
                state = FieldScanState.complete;
            }
        }

        // ************************* Utility Methods ******************
        bool IsAtField(double target_field) {
            using(var instrument = instrumentProvider.GetInstrument()) {
                double field;
                QuantumDesign.QDInstrument.QDInstrumentBase.FieldStatus status;
                double rate;
                // Counts as at field only when the read returns 0 and the magnet reports a hold
                // status, zero or non-zero, so a field still sweeping past the target does not
                // count.
                if ( instrument.GetFieldEx(out field, out status, out rate) == 0 && (status == QuantumDesign.QDInstrument.QDInstrumentBase.FieldStatus.ft_hold_zero || status == QuantumDesign.QDInstrument.QDInstrumentBase.FieldStatus.ft_hold_nz) ) { // if in "hold" status
                    // Example: target 10000 with reading 9960 gives 40 < 50, true; reading 9950
                    // gives exactly 50, false.
                    if ( Math.Abs(field - target_field) < fieldPrecision ) return true; // and we are close to the target
                }
            }
            return false;
        }

        bool HasSettlingTimeElapsed() {
            TimeSpan deltaTime = DateTime.Now - startTime;
            // The cast truncates toward zero: Settle_Time 60 with 12.7 s elapsed gives 47; once
            // time is up it turns zero or negative, e.g. 61.5 s gives -1.
            this.countdown = (long) (parms.Settle_Time-deltaTime.TotalSeconds);
            if ( deltaTime.TotalSeconds >= parms.Settle_Time ) {
                return true;
            }
            return false;
        }
        protected override string GetMeasurementTypeString() {
            return "Field Scan";
        }
    }
}
