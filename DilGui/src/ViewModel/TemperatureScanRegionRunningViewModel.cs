using DilGui.Model;
using DilGui.Model.DataContainers;

namespace DilGui.ViewModel
{
    /// <summary>
    /// View Model for a meas scan that is currently running
    /// or that has been paused.
    /// </summary>
    public class TemperatureScanRegionRunningViewModel : ProjectTreeItem
    {
        #region Fields
        /// <summary>
        /// Reference to the main model.
        /// </summary>
        private IMainModel _model;
        #endregion Fields

        #region Commands
        /// <summary>
        /// Gets the command for showing a thermal expansion view.
        /// </summary>
        public RelayCommand ThermalExpansionViewCommand { get; private set; }

        /// <summary>
        /// Gets the command for showing a raw dilation view.
        /// </summary>
        public RelayCommand RawDilationViewCommand { get; private set; }

        /// <summary>
        /// Gets the command for aborting a measurement.
        /// </summary>
        public RelayCommand AbortMeasCommand { get; private set; }
        #endregion Commands

        #region Constructors
        /// <summary>
        /// Create a new instance of the TemperatureScanRegionRunningViewModel
        /// class.
        /// </summary>
        /// <param name="model">Reference to main model</param>
        /// <param name="measurementStatus">Measurement status that is associated
        /// with a meas scan that is running or is paused.</param>
        public TemperatureScanRegionRunningViewModel(IMainModel model, MeasurementStatusContainer measurementStatus)
        {
            // Assigned first because the lookup and commands below use it.
            _model = model;

            // The region is resolved from the status because the status alone lacks the tree path.
            // It is dereferenced below, so a running status must map to a stored region.
            MeasScan = _model.GetMeasurementRegionFromMeasurementStatus(measurementStatus);

            ThermalExpansionViewCommand = new RelayCommand(_model.HandleThermalExpansionView, AlwaysEnableThisCommand);
            RawDilationViewCommand = new RelayCommand(_model.HandleRawDilationView, AlwaysEnableThisCommand);
            // Abort is offered only on the running node. The finished node instead offers edit and
            // cell-constant commands.
            AbortMeasCommand = new RelayCommand(_model.HandleAbortMeas, AlwaysEnableThisCommand);

            // Path comes from the region, while Name and the comment come from the live status.
            Path = MeasScan.Path;
            Name = measurementStatus.Name;
            // For example, Name "Scan1" with CaptureStatus "Running" shows as "Scan1
            // (Running...)".
            DisplayString = measurementStatus.Name + " (" + measurementStatus.CaptureStatus + "...)";
            ItemType = ProjectTreeItemType.MeasurementScan;
            // Both running and paused scans use RunningOrStreaming. The difference shows only in
            // the text from CaptureStatus.
            ItemStatus = ProjectTreeItemStatus.RunningOrStreaming;
            ItemSubType = ProjectTreeItemSubType.MeasScanVsT;
            Comments = measurementStatus.Comment;
        }

        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets the comments for the measuement scan.
        /// </summary>
        public string Comments { get; private set; }

        /// <summary>
        /// Gets reference to a measurement region container.
        /// </summary>
        public MeasurementRegionContainer MeasScan { get; private set; }
        #endregion Public Properties
    }
}
