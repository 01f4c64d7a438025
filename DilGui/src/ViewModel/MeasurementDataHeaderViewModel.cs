namespace DilGui.ViewModel
{
    /// <summary>
    /// Tree header node for the measurement data section. It also carries the current sample and
    /// cell settings, which are read once when the node is built.
    /// </summary>
    public class MeasurementDataHeaderViewModel : ProjectTreeItem
    {
        #region Fields
        /// <summary>
        /// Reference to the main model
        /// </summary>
        private IMainModel _model;
        #endregion Fields

        #region Commands
        /// <summary>
        /// Gets the command to measure thermal expansion.
        /// </summary>
        public RelayCommand MeasureThermalExpansionCommand { get; private set; }

        /// <summary>
        /// Gets the command to measure magnetostriction.
        /// </summary>
        public RelayCommand MeasureMagnetostrictionCommand { get; private set; }

        /// <summary>
        /// Gets the command to hadle starting a continuous measurement.
        /// </summary>
        public RelayCommand ContinuousMeasCommand { get; private set; }
        #region Explorer Tree Right-Click Menu
        /// <summary>
        /// Gets the command for defining a new set point range.
        /// </summary>
        public RelayCommand DefineNewRangeCommand { get; private set; }

        /// <summary>
        /// Gets the command for creating a new sample and cell property
        /// container.
        /// </summary>
        public RelayCommand NewSampCellPropCommand { get; private set; }
        #endregion Explorer Tree Right-Click Menu
        #endregion Commands

        #region Constructors
        /// <summary>
        /// Create a new instance of the MeasurementDataHeaderViewModel
        /// class.
        /// </summary>
        /// <param name="model">Reference to main model</param>
        public MeasurementDataHeaderViewModel(IMainModel model)
        {
            // This must be assigned before the commands are built, because each handler below
            // binds to this model instance at construction time.
            _model = model;

            // Commands for dialogs
            MeasureThermalExpansionCommand = new RelayCommand(_model.HandleRunThermExpansionMeas, AlwaysEnableThisCommand);
            MeasureMagnetostrictionCommand = new RelayCommand(_model.HandleMagnetostrictionMeas, AlwaysEnableThisCommand);
            ContinuousMeasCommand = new RelayCommand(_model.HandleContinuousMeas, AlwaysEnableThisCommand);


            #region Explorer Tree Right-Click Menu Commands
            DefineNewRangeCommand = new RelayCommand(_model.HandleMeasDataDefineNewRange, AlwaysEnableThisCommand);

            NewSampCellPropCommand = new RelayCommand(_model.HandleNewSampleCellPropertiesActivate, AlwaysEnableThisCommand);
            #endregion Explorer Tree Right-Click Menu Commands

            // Set base class inherited properties
            ItemType = ProjectTreeItemType.Header;
            // For header nodes Path holds a fixed label, not a file path, so it is the same as
            // Name and DisplayString.
            Path = "Measurement Data";
            Name = "Measurement Data";
            DisplayString = "Measurement Data";

            // Set the local sample and cell properties
            if (string.IsNullOrEmpty(_model.CurrentSampleCellPropPath))
            {
                // With no current set, only SampleName is filled. The other sample properties keep
                // their defaults: null for strings and 0 for numbers.
                this.SampleName = "<No current sample and cell property set>";
            }
            else
            {
                // The path is known to be non-empty here.
                string path = _model.CurrentSampleCellPropPath;
                // The returned container is used directly, so the path is expected to resolve to a
                // stored container.
                DilGui.Model.SampleCellPropContainer sampleCell = _model.GetSampleCellProperties(path);
                this.SampleName = sampleCell.SampleName;
                this.SampleComment = sampleCell.SampleComment;
                this.SampleLength = sampleCell.SampleLength_mm;
                this.RotatorAngle = sampleCell.RotatorAngle_deg;
                // The raw slot code ("L" or "R") is kept here. SampleCellPropertyHeaderViewModel
                // instead maps it to "Left" or "Right".
                this.SampleSlot = sampleCell.SampleSlot;
                this.CellSerialNum = sampleCell.CellSerialNumber;
                this.ProbeSerialNum = sampleCell.ProbeSerialNumber;
            }
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets the current sample name
        /// </summary>
        public string SampleName { get; private set; }

        /// <summary>
        /// Gets the curent sample comment
        /// </summary>
        public string SampleComment { get; private set; }

        /// <summary>
        /// Gets the sample length
        /// </summary>
        public double SampleLength { get; private set; }

        /// <summary>
        /// Gets the rotator angle
        /// </summary>
        public double RotatorAngle { get; private set; }

        /// <summary>
        /// Gets the sample slot, "L" = left, "R" = right
        /// </summary>
        public string SampleSlot { get; private set; }

        /// <summary>
        /// Gets the serial number of the cell
        /// </summary>
        public string CellSerialNum { get; private set; }

        /// <summary>
        /// Gets the serial number of the probe
        /// </summary>
        public string ProbeSerialNum { get; private set; }
        #endregion Public Properties
    }
}
