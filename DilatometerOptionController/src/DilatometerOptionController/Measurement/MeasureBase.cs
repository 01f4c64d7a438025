/*
 * Shared machinery for measurements. The constructor points the capture process wrapper at its
 * executable and output files. Service runs on the task a subclass starts, calling Setup once and
 * then Tick every 500 ms until the token is cancelled. Subclasses set region_start_time and
 * region_end_time from capture timestamps and call SetRegion, which fixes a unique region name on
 * first use. AbortDilationLog stops the capture process and waits for it to exit.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;

using DilatometerOptionController.Toolchains;
using DilatometerOptionController.Hardware;
using DilatometerOptionController.Records;
using DilatometerOptionController.IO;

namespace DilatometerOptionController.Measurement {
    
    internal abstract class MeasureBase: IMeasure {
        #region Fields

        protected CancellationToken ct;
        protected Task task;
        protected CancellationTokenSource tokenSource;
        
        private readonly IDilatometerModule dilMod;
        protected readonly IInstrumentProvider instrumentProvider;

        protected readonly IWidgetComm widgetComm;
        protected readonly IDOCErrorLogger logger;
        protected readonly IViewManager viewManager;

        protected string viewName; // updated if/when we create a view for the measurement
        /// <summary>
        /// -1 until a subclass records a capture timestamp.
        /// </summary>
        protected double region_end_time = -1;
        protected double region_start_time = -1;
        /// <summary>
        /// Empty until the first SetRegion call picks the unique region name; later calls reuse it
        /// even if given another name.
        /// </summary>
        protected string regionPath = "";
        /// <summary>
        /// Only subclasses that count down update this; the base GetStatus reports 0 regardless.
        /// </summary>
        protected long countdown = 0;

        /// <summary>
        /// True until Setup finishes or module initialisation fails; while true, GetStatus reports
        /// starting up.
        /// </summary>
        protected bool startingUp = true;
        #endregion

        protected MeasureBase(IInstrumentProvider _instrumentProvider, IDilatometerModule _dilmod, IWidgetComm _widgetComm
            , IViewManager _viewManager, IDOCErrorLogger logger) {
            this.instrumentProvider = _instrumentProvider;
            this.dilMod = _dilmod;
            this.widgetComm = _widgetComm;
            // Connection settings are fixed here, before Start is ever called.
            this.widgetComm.Port = 33000;
            this.widgetComm.PortBlockSize = 5;
            this.viewManager = _viewManager;
            this.logger = logger;
            // A simulated module reads the stored data.sjson from the system simulation folder
            // through SJSONRefeed.exe in continuous mode and writes simdata.sjson; otherwise
            // DilCapture.exe writes data.sjson into the project's raw folder.
            if ( dilMod is SimDilatometerModule ) {
                this.widgetComm.InputFilePaths = new System.Collections.Generic.List<string>() { Path.Combine(viewManager.ProjectManager.BasePath, "System", "Simulation", "data.sjson") };
                this.widgetComm.OutputFilePath = Path.Combine(viewManager.ProjectManager.ProjectPath, "raw", "simdata.sjson");
                this.widgetComm.WidgetPath = Path.Combine(viewManager.ProjectManager.BasePath, "System", "SJSONRefeed.exe");
                this.widgetComm.mode = WidgetUseMode.continuous;
            } else {
                this.widgetComm.OutputFilePath = Path.Combine(viewManager.ProjectManager.ProjectPath, "raw", "data.sjson");
                this.widgetComm.WidgetPath = Path.Combine(viewManager.ProjectManager.BasePath, "System", "DilCapture.exe");
            }
        }

        public MeasureParamsBase baseParms { get; protected set; }

        public bool IsCaptureRunning() {
            bool isRunning = false;
            if ( widgetComm != null ) {
                isRunning = widgetComm.IsProcessRunning();
            }
            return isRunning;
        }

        public void CancelMeasure() {
            // Cancels before EndMeasure, so the service loop stops even when EndMeasure returns
            // early.
            tokenSource.Cancel();
            EndMeasure();
        }
        public void StartDilationLog() {
            try {
                dilMod.InitModule( baseParms.Mode );
            } catch ( Exception init_exception ) {
                this.logger.Log("Unable to initialize Dilatometer module. Failed with exception: " + init_exception.Message, "StartDilationLog");
                startingUp = false;
                return;
            }

            this.widgetComm.Start();
        }

        public virtual MeasureStatus GetStatus() {
            if ( startingUp ) return new MeasureStatus(this.baseParms.Name,"starting up",0,GetMeasurementTypeString(),baseParms,regionPath);
            var stat = new AcquisitionStatus{status = AcquisitionStatus.CaptureStatus.pending};
            // The status is pending when the capture is not running; a null reply from a running
            // capture becomes unknown.
            if( widgetComm != null && widgetComm.IsProcessRunning() ) stat = widgetComm.GetStatus();
            if ( stat==null ) stat = new AcquisitionStatus {status = AcquisitionStatus.CaptureStatus.unknown};
            
            var rstat = new MeasureStatus(this.baseParms.Name,stat.status.ToString(),0,GetMeasurementTypeString(),baseParms,regionPath);
            return rstat;
        }

        public Type GetMeasureType() {
            return this.GetType();
        }

        // ********* Overridable Members *********
        public abstract void StartMeasure();
        public abstract void EndMeasure();
        public abstract void AbortMeasure();

        protected void Service() {
            // Outside the try, so a cancellation before start is thrown out of the task rather
            // than logged.
            ct.ThrowIfCancellationRequested();

            // Any exception from Setup or Tick ends the loop, is logged and stops the capture.
            try {
                Setup();
                while(true) {
                    if (ct.IsCancellationRequested) {
                        break;
                    }
                    Tick();
                    // Tick interval; a cancel is noticed within about half a second plus the time
                    // of the running Tick.
                    Thread.Sleep(500);
                }
            } catch(Exception e) {
                logger.Log("Exception in measurement monitor thread. "+e.Message, "Service");
                AbortDilationLog();
            }
        }
        protected abstract void Tick();
        protected abstract void Setup();
        protected abstract string GetMeasurementTypeString();

        protected string SetRegion(string name, MeasurementRegion.RegionType type,bool saveToFile=true) {
            // Example: name "Scan" with regions "Scan" and "Scan (1)" present gives "Scan (2)"; an
            // empty name becomes "Region Path".
            if ( regionPath == "" ) regionPath = Utility.CreateValidFilename(name, viewManager.ProjectManager.HasMeasurementRegion, "Region Path");

            var measureRegion = new MeasurementRegion() {
                name = regionPath,
                regionType = type,
                startTimestamp = region_start_time,
                endTimestamp = region_end_time,
                isUserRegion = false
            };
            // With saveToFile false the region is only registered; callers pass false at scan
            // start and save with the real end later.
            viewManager.ProjectManager.SetMeasurementRegion(measureRegion.name, measureRegion, saveToFile);
            return regionPath;
        }
        // ********* Utility Methods *********
        protected void AbortDilationLog() {
            // At most two attempts, so a capture that will not stop can block the caller for about
            // 20 seconds.
            if ( ! TryAbort() ) // if first abort fails, try again
                TryAbort();
        }
        private bool TryAbort() {
            bool succeeded = true;
            this.widgetComm.Abort();
            var swatch = Stopwatch.StartNew();
            while(widgetComm.IsProcessRunning() ) {
                // Waits up to 10 s per attempt, checking every 100 ms.
                if ( swatch.ElapsedMilliseconds > 10000 ) {
                    logger.Log("Timeout waiting for capture widget abort.", "TryAbort");
                    succeeded = false;
                    break;
                }
                Thread.Sleep(100);
            }
            return succeeded;
        }
    }
}
