/*
 * Runs an open-ended measurement. Setup starts the capture, marks the region start and can open a
 * live view. After that the base loop ticks with nothing to do until EndMeasure or AbortMeasure
 * stops it. The region is first registered with a placeholder end and without saving to file;
 * EndMeasure saves it with its real end timestamp.
 */
using System.Threading;
using System.Threading.Tasks;

using DilatometerOptionController.Hardware;
using DilatometerOptionController.Records;
using DilatometerOptionController.IO;

namespace DilatometerOptionController.Measurement {
    internal class ContinuousMeasure : MeasureBase {


        public ContinuousMeasure(IInstrumentProvider _instrumentProvider, IDilatometerModule _dilMod, Toolchains.IWidgetComm _widgetComm, 
            MeasureParamsBase _params, Toolchains.IViewManager viewManager, IDOCErrorLogger logger) : base(_instrumentProvider, _dilMod, _widgetComm, viewManager, logger) {
            this.baseParms = _params;
            this.tokenSource = new System.Threading.CancellationTokenSource();
        }

        public override void StartMeasure() {
            this.ct = tokenSource.Token;
            this.task = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
            this.task.Start();
        }

        public override void AbortMeasure() {
            // An abort is the same as a normal end, so the region is still saved.
            EndMeasure();
        }
        public override void EndMeasure() {
            region_end_time = widgetComm.GetStatus().timestamp;
            widgetComm.SendCommand("AddData {\"event\":\"CONTINUOUS_MEASURE_END\"}");
            System.Threading.Thread.Sleep(8000);  // long delay to make sure we get some scale data beyond the last sensor data
            AbortDilationLog();
            if ( baseParms.StreamOnStart ) viewManager.AbortView(viewName);
            // Cancelling stops the base service loop; the region is then saved under the name
            // Setup stored in baseParms.Name.
            tokenSource.Cancel();
            SetRegion(baseParms.Name, MeasurementRegion.RegionType.continuous);
        }

        protected override void Setup() {
            StartDilationLog();
            Thread.Sleep(2000);
            region_start_time = widgetComm.GetStatus().timestamp;
            // Placeholder end, one timestamp unit after the start, until EndMeasure records the
            // real end.
            region_end_time = region_start_time + 1;
            // Replaces the user's name with the unique region name, e.g. "Run" becomes "Run (1)"
            // when a region "Run" already exists; later view and region calls use that name.
            baseParms.Name = SetRegion((baseParms.Name),MeasurementRegion.RegionType.continuous, false);

            if ( baseParms.StreamOnStart ) {
                // The view name is made unique against existing view records, separately from the
                // region name.
                viewName = Utility.CreateValidFilename(baseParms.Name, viewManager.ProjectManager.HasViewRecord, "Continuous Measure View");
                var viewrec = new RawDilationViewRecord() {
                    name = viewName,
                    measureRegionIds = new[] { baseParms.Name },
                    streamStartingAt = baseParms.Name,
                    cellCalibrationVersionID = viewManager.GetCurrentCellCalPath(),
                    probeCalibrationVersionID = viewManager.GetCurrentProbeCalPath()
                };

                viewManager.ProjectManager.SetViewRecord(viewName, viewrec);
                viewManager.RunView(viewName, true);
            }

            widgetComm.SendCommand("AddData {\"event\":\"CONTINUOUS_MEASURE_START\"}");
            startingUp = false;
        }

        protected override void Tick() {  }
        protected override string GetMeasurementTypeString() {
            return "Continuous Measure";
        }
    }

}
