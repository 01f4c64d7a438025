/*
 * Backs the magnetostriction view dialog, moving settings between a MagnetostrictionViewContainer
 * and the dialog's bindable lists and selections. One of three entry points loads the container
 * from the document communicator: a default, an existing view, or a default preset with one
 * measurement scan. Each entry point then calls Initialize, which builds the dialog's lists in a
 * fixed order. On save, TryToSaveView copies the dialog state back into the container, has the
 * communicator validate it, and then stores it. The two radio-button properties set the analysis
 * type and turn the baseline table choice on or off.
 */
using System.Collections.ObjectModel;

namespace DilGui.Model
{
    public class MagnetostrictionViewEditor : BaseViewDialogEditor
    {
        /// <summary>
        /// Exposed to the dialog through MagnetostrictionAnalysisTypeTextInfo.
        /// </summary>
        public const string MAGNETOSTRICTION_MEASUREMENTS_DESCRIPTION = "Calculate Magnetostriction Coefficient (expansion versus field). Absolute Magnetostriction is simply the sample expansion vs field. Relative Magnetosriction will subtract an existing curve and requires that you specify a previously created Magnetostriction Baseline Table.";

        /// <summary>
        /// The constructor sets an empty container, but each Initialize* method replaces it with
        /// one from the document communicator.
        /// </summary>
        private MagnetostrictionViewContainer _magstrictCont;
        private IMagnetoRestrictionViewDialog _dlgHandle;

        /// <summary>
        /// Backing fields for the two radio-button properties. Storing false in one of them changes
        /// nothing else.
        /// </summary>
        private bool _absoluteNoBaselineSelected;
        private bool _relativeSelected;

        private CalibrationVersionSelectionType _selectedCalVersionSelectionType;

        public MagnetostrictionViewEditor( DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler )
        {
            _docCommunicator = inputDocCommunicator;
            _magstrictCont = new MagnetostrictionViewContainer();
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;
        }

        public MagnetostrictionViewContainer.MagnetostrictionAnalysisType SelectedAnalysisType { get; set; }

        public string MagnetostrictionAnalysisTypeTextInfo { get { return MAGNETOSTRICTION_MEASUREMENTS_DESCRIPTION; } }

        public bool IsBaselineTableEnabled { get; set; }

        /// <summary>
        /// Only a true value has side effects: it forces Absolute and disables the baseline table.
        /// Change notice is raised only for IsBaselineTableEnabled, not for this property or for
        /// SelectedAnalysisType.
        /// </summary>
        public bool AbsoluteNoBaselineSelected
        {
            get
            {
                return _absoluteNoBaselineSelected;
            }
            set
            {
                _absoluteNoBaselineSelected = value;
                if(value)
                {
                    this.SelectedAnalysisType = MagnetostrictionViewContainer.MagnetostrictionAnalysisType.Absolute;
                    IsBaselineTableEnabled = false;
                    RaisePropertyChanged( "IsBaselineTableEnabled" );
                }
            }
        }

        /// <summary>
        /// This mirrors AbsoluteNoBaselineSelected. A true value forces Relative and enables the
        /// baseline table choice, since relative analysis subtracts a baseline curve.
        /// </summary>
        public bool RelativeSelected
        {
            get
            {
                return _relativeSelected;
            }
            set
            {
                _relativeSelected = value;
                if(value)
                {
                    this.SelectedAnalysisType = MagnetostrictionViewContainer.MagnetostrictionAnalysisType.Relative;
                    IsBaselineTableEnabled = true;
                    RaisePropertyChanged( "IsBaselineTableEnabled" );
                }
            }
        }

        /// <summary>
        /// Setting the same value returns early, so nothing is rebuilt. A new value rebuilds the
        /// vsH check list with an empty selection, which clears every checked scan. It then
        /// rebuilds the calibration lists, keeping the current cell and probe file paths. Both
        /// selections are read through FilePath, so they must already be set.
        /// </summary>
        protected override CalibrationVersionSelectionType SelectedCalVersionSelectionType
        {
            get
            {
                return _selectedCalVersionSelectionType;
            }
            set
            {
                if (value == _selectedCalVersionSelectionType)
                {
                    return;
                }
                _selectedCalVersionSelectionType = value;
                var dummyList = new System.Collections.Generic.List<string>();
                SetupMeasScanCheckList( MeasurementRegionContainer.RegionType.vsH, dummyList.ToArray() );
                RaisePropertyChanged( "MeasRegionCheckList" );
                RaisePropertyChanged( "SelectedCalVersionSelectionType" );
                SetupCellAndProbeCalibrationVersionsList( SelectedCellCalibrationVersion.FilePath, SelectedProbeCalibrationVersion.FilePath );
            }
        }

        /// <summary>
        /// Runs when a check-list item changes, after the item's property name is forwarded. The
        /// checked scans are read before the vsH list is rebuilt, so the user's checks survive the
        /// rebuild. The slope-average and calibration lists are rebuilt from their current
        /// selections.
        /// </summary>
        protected override void HandleChildItem( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            RaisePropertyChanged( e.PropertyName );
            this.SetIsStreamCheckedIfRunningMeas( sender as CheckedListItem<MeasurementRegionContainer> );
            SetupFieldSlopeAveragingList( SelectedFieldSlopeAvg.Seconds );
            var scansList = GetSelectedScansFromMeasRegionCheckList();
            SetupMeasScanCheckList( MeasurementRegionContainer.RegionType.vsH, scansList.ToArray() );
            RaisePropertyChanged( "MeasRegionCheckList" );
            SetupCellAndProbeCalibrationVersionsList( SelectedCellCalibrationVersion.FilePath, SelectedProbeCalibrationVersion.FilePath );
        }

        public BaselineTableContainer SelectedBaselineTable { get; set; }
        public ObservableCollection<BaselineTableContainer> BaselineTablesList { get; private set; }

        /// <summary>
        /// Starts from the default magnetostriction properties. The given scan is preselected only
        /// when IsMeasScanSampCellPropLengthZero returns false; otherwise the default scan
        /// selection is kept.
        /// </summary>
        public void InitializeFromMeasScan( IMagnetoRestrictionViewDialog dlg, string measScanPath )
        {
            _magstrictCont = _docCommunicator.GetDefaultViewProperties("Magnetostriction") as MagnetostrictionViewContainer;
            if( IsMeasScanSampCellPropLengthZero( measScanPath )== false )
            {
                var measScans = new System.Collections.Generic.List<string>() { measScanPath };
            _magstrictCont.SelectedMeasurementScans = measScans.ToArray();
            }
            Initialize( dlg );
        }

        /// <summary>
        /// Loads the stored properties of an existing view, so saving writes back to that view's
        /// path.
        /// </summary>
        public void InitializeFromEdit( IMagnetoRestrictionViewDialog dlg, string viewPath )
        {
            _magstrictCont = _docCommunicator.GetViewProperties( viewPath ) as MagnetostrictionViewContainer;
            Initialize( dlg );
        }

        public void InitializeFromDefault( IMagnetoRestrictionViewDialog dlg )
        {
            _magstrictCont = _docCommunicator.GetDefaultViewProperties("Magnetostriction") as MagnetostrictionViewContainer;
            Initialize( dlg );
        }

        /// <summary>
        /// The order matters here. The calibration selection type is set up before the check list
        /// is built. The check list must exist before SetupStreamAfterList, which walks
        /// MeasRegionCheckList.
        /// </summary>
        private void Initialize( IMagnetoRestrictionViewDialog dlg )
        {
            _dlgHandle = dlg;
            this.SetupViewName( _magstrictCont.ViewName );
            this.SetupAnalysisType();
            SetupCalibrationVersionSelectionType( _magstrictCont.SelectedMeasurementScans );
            SetupMeasScanCheckList( MeasurementRegionContainer.RegionType.vsH, _magstrictCont.SelectedMeasurementScans );
            SetupStreamAfterList();
            SetupBaselineTablesList();
            SetupFieldSlopeAveragingList( _magstrictCont.FieldSlopeAvg );
            SetupDilationAvgAndOutputIntervalList( _magstrictCont.DilationAvgAndOutputInterval );
            SetupOffsetType( _magstrictCont.OffsetMode, _magstrictCont.Offset );
            SetupCellAndProbeCalibrationVersionsList(_magstrictCont.CellCalibrationVersion, _magstrictCont.ProbeCalibrationVersion);
        }

        /// <summary>
        /// Going through the radio-button properties, rather than setting the type alone, also sets
        /// whether the baseline table is enabled. An unknown value shows an error and leaves both
        /// radio buttons unselected.
        /// </summary>
        private void SetupAnalysisType()
        {
            this.SelectedAnalysisType = _magstrictCont.MagstrictAnalysisType;
            switch( this.SelectedAnalysisType )
            {
                case MagnetostrictionViewContainer.MagnetostrictionAnalysisType.Absolute:
                    AbsoluteNoBaselineSelected = true;
                    break;
                case MagnetostrictionViewContainer.MagnetostrictionAnalysisType.Relative:
                    RelativeSelected = true;
                    break;
                default:
                    _msgBox.ShowError( "Illegal Magnetostriction Analysis type received from DOC: " + this.SelectedAnalysisType );
                    break;
            }
        }

        /// <summary>
        /// The first choice is always "Beginning of File", followed by one region name per
        /// check-list item, in check-list order. A null or empty stored point turns streaming off
        /// and clears the selection.
        /// </summary>
        private void SetupStreamAfterList()
        {
            var streamList = new ObservableCollection<string>(){"Beginning of File"};
            foreach ( var scan in MeasRegionCheckList)
            {
                streamList.Add( scan.Item.MeasurementRegionName );
            }
            StreamAfterList = streamList;

            if(string.IsNullOrEmpty(_magstrictCont.StreamDataAfterThisPoint))
            {
                IsStreamChecked = false;
                SelectedStreamAfterThisPoint = null;
                return;
            }
            IsStreamChecked = true;
            SelectedStreamAfterThisPoint = _magstrictCont.StreamDataAfterThisPoint;
        }

        /// <summary>
        /// NoBaselineContainer is inserted at index 0 of the list returned by the document
        /// communicator.
        /// </summary>
        private void SetupBaselineTablesList()
        {
            var tempList = new ObservableCollection<BaselineTableContainer>();
            tempList = _docCommunicator.GetAllBaselineTables();
            tempList.Insert(0, NoBaselineContainer);
            BaselineTablesList = tempList;

            // An empty stored table is taken to mean no baseline. Here, "<None>" is written into
            // the container, but LoadDataIntoContainer later overwrites the field on save.
            if( string.IsNullOrEmpty( _magstrictCont.BaselineTable ) )
            {
                _magstrictCont.BaselineTable = "<None>";
                SelectedBaselineTable = NoBaselineContainer;
                return;
            }
            // The match is on Path. If several tables match, the last one wins; if none match,
            // SelectedBaselineTable keeps its previous value.
            foreach ( var baselineTable in BaselineTablesList )
            {
                if( baselineTable.Path == _magstrictCont.BaselineTable )
                {
                    SelectedBaselineTable = baselineTable;
                }
            }
        }

        /// <summary>
        /// The error handler decides from the validation messages whether saving goes ahead. On
        /// success, the path returned by the communicator is kept in SavedViewPath. Any exception
        /// from copying, validating or storing is shown as an error, and false is returned.
        /// </summary>
        protected override bool TryToSaveView()
        {
            try
            {
                LoadDataIntoContainer();
                var canContinue = _errMsgHandler.HandleErrMsgsAndContinue( _docCommunicator.ValidateViewProperties( _magstrictCont ) );
                if( canContinue == false )
                    return false;
                SavedViewPath = _docCommunicator.SetViewProperties( _magstrictCont.Path, _magstrictCont );
                return true;
            }
            catch(System.Exception ex)
            {
                _msgBox.ShowError( "Issue encountered while saving view: " + ex.Message + "\n\nView not saved." );
            }
            return false;
        }

        /// <summary>
        /// This is the reverse of Initialize, reading from the dialog's current selections.
        /// </summary>
        private void LoadDataIntoContainer()
        {
            _magstrictCont.ViewName = this.Name;
            _magstrictCont.MagstrictAnalysisType = this.SelectedAnalysisType;
            _magstrictCont.SelectedMeasurementScans = this.GetSelectedMeasRegionPathList().ToArray();
            // An unchecked stream box is stored as "", which SetupStreamAfterList reads back as
            // streaming off.
            _magstrictCont.StreamDataAfterThisPoint = this.IsStreamChecked ? this.SelectedStreamAfterThisPoint : "";
            // The comparison is by reference against NoBaselineContainer, which is stored as "".
            // SetupBaselineTablesList reads an empty string back as no baseline.
            _magstrictCont.BaselineTable = this.SelectedBaselineTable == NoBaselineContainer ? "" : this.SelectedBaselineTable.Path;
            _magstrictCont.FieldSlopeAvg = this.SelectedFieldSlopeAvg.Seconds;
            _magstrictCont.DilationAvgAndOutputInterval = this.SelectedDilationAvgAndOutputInterval.Seconds;
            LoadOffsetValues( _magstrictCont );
            _magstrictCont.CellCalibrationVersion = SelectedCellCalibrationVersion.FilePath;
            _magstrictCont.ProbeCalibrationVersion = SelectedProbeCalibrationVersion.FilePath;
        }


        /// <summary>
        /// Setting DialogResult to true closes the dialog as accepted.
        /// </summary>
        protected override void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
    }
}
