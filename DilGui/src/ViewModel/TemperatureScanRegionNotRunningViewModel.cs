using DilGui.Model;

namespace DilGui.ViewModel
{
    /// <summary>
    /// View Model for  not running meas scan
    /// </summary>
    public class TemperatureScanRegionNotRunningViewModel : ProjectTreeItem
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
        /// Gets or sets the command for editing the measurement scan properties.
        /// </summary>
        public RelayCommand EditMeasScanPropsCommand { get; set; }

        /// <summary>
        /// Gets or sets the command for calculating a new cell constant.
        /// </summary>
        public RelayCommand CalculateNewCellConstantCommand { get; set; }
        #endregion Commands

        #region Constructors
        /// <summary>
        /// Create a new instance of the TemperatureScanRegionNotRunningViewModel
        /// class.
        /// </summary>
        /// <param name="model">Reference to main model</param>
        /// <param name="measurementRegion">Reference to a measurement region</param>
        public TemperatureScanRegionNotRunningViewModel(IMainModel model, MeasurementRegionContainer measurementRegion)
        {
            // Assigned first because the commands below bind to this instance.
            _model = model;

            // The container itself is kept, so handlers can reach the full region and not just the
            // copied fields below.
            MeasScan = measurementRegion;

            ThermalExpansionViewCommand = new RelayCommand(_model.HandleThermalExpansionView, AlwaysEnableThisCommand);
            RawDilationViewCommand = new RelayCommand(_model.HandleRawDilationView, AlwaysEnableThisCommand);
            EditMeasScanPropsCommand = new RelayCommand(_model.HandleEditMeasScanProps, AlwaysEnableThisCommand);
            CalculateNewCellConstantCommand = new RelayCommand(_model.HandleCalcNewCellConstantActivate, AlwaysEnableThisCommand);

            // Path comes from the region, matching the running node, which also takes its Path
            // from the region.
            Path = measurementRegion.Path;
            Name = measurementRegion.MeasurementRegionName;
            DisplayString = measurementRegion.NameAndPropString;
            ItemType = ProjectTreeItemType.MeasurementScan;
            // The vs-temperature subtype is fixed here. This class is used only for temperature
            // scan regions.
            ItemSubType = ProjectTreeItemSubType.MeasScanVsT;
            // A scan that is not running is always shown as Finished. This node has no paused
            // state.
            ItemStatus = ProjectTreeItemStatus.Finished;
            Comments = measurementRegion.Comments;
            StartTemperature = measurementRegion.StartTemperature;
            EndTemperature = measurementRegion.EndTemperature;
            // Only the start field is copied. The end field is not shown for temperature scans.
            Field = measurementRegion.StartField;
        }

        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets reference to a measurement region container.
        /// </summary>
        public MeasurementRegionContainer MeasScan { get; private set; }

        /// <summary>
        /// Gets the comments for the measuement region
        /// </summary>
        public string Comments { get; private set; }

        /// <summary>
        /// Gets the starting temperature for a measurement region.
        /// </summary>
        public double StartTemperature { get; private set; }

        /// <summary>
        /// Gets the ending temperature for a measurement region.
        /// </summary>
        public double EndTemperature { get; private set; }

        /// <summary>
        /// Gets the starting field in a measurement region.
        /// </summary>
        public double Field { get; private set; }
        #endregion Public Properties
    }
}
