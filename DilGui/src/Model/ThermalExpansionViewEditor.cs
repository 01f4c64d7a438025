/*
 * Backs the Thermal Expansion view dialog. It loads a ThermalExpansionViewContainer from the
 * document communicator, turns the saved paths and analysis type into selectable list items, and
 * on save copies the selections back into that container for validation and storage. One of the
 * InitializeFrom methods must run first; each only chooses where the container comes from and then
 * calls Initialize. The four analysis flags decide which baseline list is offered, which pickers
 * are enabled and how the standard reference table is chosen. Empty paths are represented by the
 * NoBaselineContainer and NoStdRefContainer sentinels, which become empty strings again on save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DilGui.Model
{
    public class ThermalExpansionViewEditor : BaseViewDialogEditor
    {
        /// <summary>
        /// Help texts, one per analysis type, exposed through ThermExpAnalysisTypeTextInfo by the
        /// SelectedAnalysisType setter.
        /// </summary>
        public const string ABS_THERM_EXPANSION_W_STD_REF_BASELINE_DESCRIPTION = "Analyze data to create Absolute Thermal Expansion Coefficient. "
            + "This analysis requires a previous measurement of a known standard reference sample that has been converted to a Standard "
            + "Reference Baseline Table (a Baseline Table with known reference data specified). The resulting Absolute Thermal Expansion "
            + "is calculated by subtracting the Baseline and adding the Standard Reference Data.";
        public const string ABS_THERM_EXPANSION_W_FUSI_CELL_EXPANSION_DESCRIPTION = "Analyze data to create Absolute Thermal Expansion Coefficient. "
            + "This analysis type does not perform a baseline subtraction but does add the Fused Silica Standard Reference Data.";
        public const string REL_THERM_EXPANSION_DESCRIPTION = "Analyze data to create Relative Thermal Expansion Coefficient. This analysis "
            + "is used when one is not interested in the absolute thermal expansion, but rather only the thermal expansion compared to "
            + "another measurement (as stored in a Baseline Table).";
        public const string OTHER_THERM_EXPANSION_DESCRIPTION = "With this analysis, one can use both a Thermal Expansion Baseline Table and "
            + "Standard Reference data from any Project Baseline Table or Global Reference Data.";

        /// <summary>
        /// The container being edited; each InitializeFrom method replaces it, and
        /// LoadDataIntoContainer writes the selections back into it before saving.
        /// </summary>
        private ThermalExpansionViewContainer _thermExpCont;
        /// <summary>
        /// Kept so that CloseDialog can report the result to the dialog.
        /// </summary>
        private IThermalExpansionViewDialog _dlgHandle;

        private ThermalExpansionViewContainer.ThermalExpansionAnalysisType _selectedAnalysisType;

        /// <summary>
        /// Backing fields for the four analysis choices; the setters act only when a flag becomes
        /// true and never clear the other three flags.
        /// </summary>
        private bool _absoluteWithStdRefSelected;
        private bool _absoluteWithIdealFuSiSelected;
        private bool _relativeSelected;
        private bool _otherSelected;

        private CalibrationVersionSelectionType _selectedCalVersionSelectionType;
        /// <summary>
        /// BaselineTablesList switches between this collection and _baselineTablesWithStdRef, which
        /// holds only tables with a StandardReferencePath plus the empty sentinel at index 0.
        /// </summary>
        private ObservableCollection<BaselineTableContainer> _allBaselineTables = new ObservableCollection<BaselineTableContainer>();
        private ObservableCollection<BaselineTableContainer> _baselineTablesWithStdRef = new ObservableCollection<BaselineTableContainer>();
        private ObservableCollection<BaselineTableContainer> _baselineTablesList;
        private BaselineTableContainer _selectedBaselineTable;
        private StdRefTableContainer _selectedStdRefDataTable;

        /// <summary>
        /// The lists start empty so that bindings have a collection before any InitializeFrom
        /// method fills them; Initialize later replaces the fresh container.
        /// </summary>
        public ThermalExpansionViewEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;
            _thermExpCont = new ThermalExpansionViewContainer();
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;
            BaselineTablesList = new ObservableCollection<BaselineTableContainer>();
            StdRefTablesList = new ObservableCollection<StdRefTableContainer>();
            CompareToStdRefTablesList = new ObservableCollection<StdRefTableContainer>();
        }

        public ThermalExpansionViewContainer.ThermalExpansionAnalysisType SelectedAnalysisType 
        {
            get
            {
                return _selectedAnalysisType;
            }
            set
            {
                _selectedAnalysisType = value;
                // Each analysis type maps to its help text, and an unlisted value leaves the text
                // null. Both names are raised because ThermExpAnalysisTypeTextInfo has a private
                // auto setter with no notification of its own.
                switch (value)
                {
                    case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.AbsoluteWithRef:
                        ThermExpAnalysisTypeTextInfo = ABS_THERM_EXPANSION_W_STD_REF_BASELINE_DESCRIPTION;
                        break;
                    case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Absolute:
                        ThermExpAnalysisTypeTextInfo = ABS_THERM_EXPANSION_W_FUSI_CELL_EXPANSION_DESCRIPTION;
                        break;
                    case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Relative:
                        ThermExpAnalysisTypeTextInfo = REL_THERM_EXPANSION_DESCRIPTION;
                        break;
                    case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Other:
                        ThermExpAnalysisTypeTextInfo = OTHER_THERM_EXPANSION_DESCRIPTION;
                        break;
                    default:
                        ThermExpAnalysisTypeTextInfo = null;
                        break;
                }
                RaisePropertyChanged("SelectedAnalysisType");
                RaisePropertyChanged("ThermExpAnalysisTypeTextInfo");
            }
        }

        public string ThermExpAnalysisTypeTextInfo { get; private set; }

        public bool IsBaselineTableEnabled { get; set; }

        public bool IsStdRefDataTableEnabled { get; set; }

        public bool AbsoluteWithStdRefSelected 
        {
            get
            {
                return _absoluteWithStdRefSelected;
            }
            set
            {
                // The flag is stored first so that the SelectedBaselineTable setter, called below,
                // already sees this mode and pairs the matching standard reference table.
                _absoluteWithStdRefSelected = value;
                if (value)
                {
                    SelectedAnalysisType = ThermalExpansionViewContainer.ThermalExpansionAnalysisType.AbsoluteWithRef;
                    IsBaselineTableEnabled = true;
                    IsStdRefDataTableEnabled = false;
                    // Only baselines that carry a standard reference are offered. After
                    // SetupBaselineTablesList has run, the first entry is the empty sentinel, so
                    // the selection starts at none and is then replaced by the saved baseline if
                    // its path is in the list.
                    BaselineTablesList = _baselineTablesWithStdRef;
                    SelectedBaselineTable = BaselineTablesList.First();
                    if (!string.IsNullOrEmpty(_thermExpCont.BaselineTable))
                    {
                        foreach (BaselineTableContainer baseTable in BaselineTablesList)
                        {
                            if (_thermExpCont.BaselineTable == baseTable.Path)
                            {
                                SelectedBaselineTable = baseTable;
                                break;
                            }
                        }
                    }
                    // The enable flags are auto-properties without notification, so their changes
                    // are announced here.
                    RaisePropertyChanged("IsBaselineTableEnabled");
                    RaisePropertyChanged("IsStdRefDataTableEnabled");
                    RaisePropertyChanged("SelectedStdRefDataTable");
                }
            }
        }
        
        public bool AbsoluteWithIdealFuSiSelected
        {
            get
            {
                return _absoluteWithIdealFuSiSelected;
            }
            set
            {
                _absoluteWithIdealFuSiSelected = value;
                if (value)
                {
                    SelectedAnalysisType = ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Absolute;
                    IsBaselineTableEnabled = false;
                    // Neither table can be picked in this mode, and the baseline is forced to
                    // none.
                    SelectedBaselineTable = NoBaselineContainer;
                    IsStdRefDataTableEnabled = false;
                    SelectedStdRefDataTable = NoStdRefContainer;
                    //look for the fused silica table in the list by its path
                    foreach (StdRefTableContainer stdTable in StdRefTablesList)
                    {
                        // The test ignores letter case and matches a substring. The first table
                        // whose path contains FUSITABLE wins; if none matches, the reference stays
                        // at the empty sentinel.
                        if (stdTable.Path.ToUpper().Contains("FUSITABLE"))
                        {
                            SelectedStdRefDataTable = stdTable;
                            break;
                        }
                    }
                    RaisePropertyChanged("IsBaselineTableEnabled");
                    RaisePropertyChanged("SelectedBaselineTable");
                    RaisePropertyChanged("IsStdRefDataTableEnabled");
                    RaisePropertyChanged("SelectedStdRefDataTable");
                }
            }
        }
        
        public bool RelativeSelected
        {
            get
            {
                return _relativeSelected;
            }
            set
            {
                _relativeSelected = value;
                if (value)
                {
                    // Relative analysis uses any baseline but no standard reference, so the
                    // reference is reset to none while the current baseline selection is kept.
                    SelectedAnalysisType = ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Relative;
                    IsBaselineTableEnabled = true;
                    IsStdRefDataTableEnabled = false;
                    BaselineTablesList = _allBaselineTables;
                    SelectedStdRefDataTable = NoStdRefContainer;
                    RaisePropertyChanged("IsBaselineTableEnabled");
                    RaisePropertyChanged("IsStdRefDataTableEnabled");
                    RaisePropertyChanged("SelectedStdRefDataTable");
                }
            }
        }
        
        public bool OtherSelected
        {
            get
            {
                return _otherSelected;
            }
            set
            {
                _otherSelected = value;
                if (value)
                {
                    // Both pickers are enabled and every baseline is offered; the existing
                    // baseline and reference selections are left unchanged.
                    SelectedAnalysisType = ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Other;
                    IsBaselineTableEnabled = true;
                    IsStdRefDataTableEnabled = true;
                    BaselineTablesList = _allBaselineTables;
                    RaisePropertyChanged("IsBaselineTableEnabled");
                    RaisePropertyChanged("IsStdRefDataTableEnabled");
                }
            }
        }

        protected override CalibrationVersionSelectionType SelectedCalVersionSelectionType
        {
            get
            {
                return _selectedCalVersionSelectionType;
            }
            set
            {
                // Assigning the same value returns early, so the lists below are rebuilt only on a
                // real change.
                if (value == _selectedCalVersionSelectionType) { return; }
                _selectedCalVersionSelectionType = value;
                // The scan checklist is rebuilt with an empty selection, so changing the
                // calibration selection type unchecks every measurement region.
                List<string> selScansStrList = new List<string>();
                SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.vsT, selScansStrList.ToArray());
                RaisePropertyChanged("MeasRegionCheckList");
                RaisePropertyChanged("SelectedCalVersionSelectionType");
                //update list of Cal versions
                SetupCellAndProbeCalibrationVersionsList(SelectedCellCalibrationVersion.FilePath, SelectedProbeCalibrationVersion.FilePath);
            }
        }

        /// <summary>
        /// Runs when a checklist item changes. It forwards the change name, then rebuilds the
        /// temperature slope, scan and calibration lists from the current selections. Unlike the
        /// calibration type setter, this rebuild keeps the checked scans.
        /// </summary>
        protected override void HandleChildItem(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            SetIsStreamCheckedIfRunningMeas(sender as CheckedListItem<MeasurementRegionContainer>);
            SetupTempSlopeAveragingList(SelectedTemperatureSlopeAvg.Seconds);
            List<string> selScansStrList = GetSelectedScansFromMeasRegionCheckList();
            SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.vsT, selScansStrList.ToArray());
            RaisePropertyChanged("MeasRegionCheckList");
            SetupCellAndProbeCalibrationVersionsList(SelectedCellCalibrationVersion.FilePath, SelectedProbeCalibrationVersion.FilePath);
        }

        public ObservableCollection<BaselineTableContainer> BaselineTablesList
        {
            get
            {
                return _baselineTablesList;
            }
            private set
            {
                // Replaces the whole collection and announces it; the current selection is not
                // touched here.
                _baselineTablesList = value;
                RaisePropertyChanged("BaselineTablesList");
            }
        }

        public BaselineTableContainer SelectedBaselineTable 
        {
            get
            {
                return _selectedBaselineTable;
            }
            set
            {
                // A null value is stored as the empty sentinel, so after any set the selection is
                // never null and LoadDataIntoContainer can compare it against the sentinel.
                _selectedBaselineTable = (value != null) ? value : NoBaselineContainer;
                RaisePropertyChanged("SelectedBaselineTable");
                // In absolute-with-reference mode the reference follows the baseline. It is reset
                // to none, then set to the table whose Path equals the baseline's
                // StandardReferencePath. For example, a baseline with StandardReferencePath "A"
                // selects the table with Path "A"; if no table has that path, the reference stays
                // none.
                if (AbsoluteWithStdRefSelected)
                {
                    SelectedStdRefDataTable = NoStdRefContainer;
                    if (SelectedBaselineTable != NoBaselineContainer)
                    {
                        foreach (StdRefTableContainer stdRef in StdRefTablesList)
                        {
                            if (_selectedBaselineTable.StandardReferencePath == stdRef.Path)
                            {
                                SelectedStdRefDataTable = stdRef;
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        public StdRefTableContainer SelectedStdRefDataTable 
        {
            get
            {
                return _selectedStdRefDataTable;
            }
            set
            {
                // Unlike SelectedBaselineTable, a null value is stored as given here.
                _selectedStdRefDataTable = value;
                RaisePropertyChanged("SelectedStdRefDataTable");
            }
        }
        public ObservableCollection<StdRefTableContainer> StdRefTablesList { get; private set; }
        public StdRefTableContainer SelectedCompareTable { get; set; }
        public ObservableCollection<StdRefTableContainer> CompareToStdRefTablesList { get; private set; }

        /// <summary>
        /// Starts from the default Thermal Expansion properties and preselects the given scan. If
        /// IsMeasScanSampCellPropLengthZero returns true for that scan, the default scan selection
        /// is kept instead.
        /// </summary>
        public void InitializeFromMeasScan(IThermalExpansionViewDialog dlg, string measScanPath)
        {
            _thermExpCont = _docCommunicator.GetDefaultViewProperties("Thermal Expansion") as ThermalExpansionViewContainer;
            if (!IsMeasScanSampCellPropLengthZero(measScanPath))
            {
                List<string> pathToMeasScan = new List<string> { measScanPath };
                _thermExpCont.SelectedMeasurementScans = pathToMeasScan.ToArray();
            }
            Initialize(dlg);
        }

        /// <summary>
        /// Edits an existing view; the save later writes to the Path of the container loaded here.
        /// </summary>
        public void InitializeFromEdit(IThermalExpansionViewDialog dlg, string viewPath)
        {
            _thermExpCont = _docCommunicator.GetViewProperties(viewPath) as ThermalExpansionViewContainer;
            Initialize(dlg); 
        }

        public void InitializeFromDefault(IThermalExpansionViewDialog dlg)
        {
            _thermExpCont = _docCommunicator.GetDefaultViewProperties("Thermal Expansion") as ThermalExpansionViewContainer;
            Initialize(dlg);
        }

        /// <summary>
        /// The order matters. Reference tables come before baselines because the
        /// SelectedBaselineTable setter searches StdRefTablesList. Both lists come before
        /// SetupAnalysisType, whose flag setters use the baseline lists and search the reference
        /// list. The scan checklist is built before SetupStreamAfterList, which reads it.
        /// </summary>
        private void Initialize(IThermalExpansionViewDialog dlg)
        {
            _dlgHandle = dlg;
            SetupViewName(_thermExpCont.ViewName);
            SetupStdRefTablesList();
            SetupBaselineTablesList();
            SetupAnalysisType();
            SetupCalibrationVersionSelectionType(_thermExpCont.SelectedMeasurementScans);
            SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.vsT, _thermExpCont.SelectedMeasurementScans);
            SetupStreamAfterList();
            SetupComparisionTableList();
            SetupTempSlopeAveragingList(_thermExpCont.TempSlopeAvg);
            SetupDilationAvgAndOutputIntervalList(_thermExpCont.DilationAvgAndOutputInterval);
            SetupOffsetType(_thermExpCont.OffsetMode, _thermExpCont.Offset);
            SetupCellAndProbeCalibrationVersionsList(_thermExpCont.CellCalibrationVersion, _thermExpCont.ProbeCalibrationVersion);
        }

        private void SetupAnalysisType()
        {
            // The type is set once directly, then again through the matching flag, which also
            // swaps lists and enable states. An unknown type shows an error and leaves the lists
            // as built.
            SelectedAnalysisType = _thermExpCont.ThermExpAnalysisType;
            switch (SelectedAnalysisType)
            {
                case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.AbsoluteWithRef:
                    AbsoluteWithStdRefSelected = true;
                    break;
                case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Absolute:
                    AbsoluteWithIdealFuSiSelected = true;
                    break;
                case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Relative:
                    RelativeSelected = true;
                    break;
                case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Other:
                    OtherSelected = true;
                    break;
                default:
                    _msgBox.ShowError("Illegal Thermal Expansion Analysis type received from DOC: " + SelectedAnalysisType);
                    break;
            }
        }

        private void SetupStreamAfterList()
        {
            // "Beginning of File" is always the first choice, followed by the region names in
            // checklist order.
            ObservableCollection<string> streamList = new ObservableCollection<string> { "Beginning of File" };
            foreach (CheckedListItem<MeasurementRegionContainer> measReg in MeasRegionCheckList)
            {
                streamList.Add(measReg.Item.MeasurementRegionName);
            }
            StreamAfterList = streamList;
            // An empty saved point means streaming is off.
            if (string.IsNullOrEmpty(_thermExpCont.StreamDataAfterThisPoint))
            {
                IsStreamChecked = false;
                SelectedStreamAfterThisPoint = null;
            }
            else
            {
                IsStreamChecked = true;
                SelectedStreamAfterThisPoint = _thermExpCont.StreamDataAfterThisPoint;
            }
        }

        private void SetupBaselineTablesList()
        {
            // The old _allBaselineTables instance is cleared and then replaced by a newly fetched
            // collection, while _baselineTablesWithStdRef remains the same instance and is
            // refilled.
            _allBaselineTables.Clear();
            _baselineTablesWithStdRef.Clear();
            _allBaselineTables = _docCommunicator.GetAllBaselineTables();
            // Index 0 of both lists is the empty sentinel, meaning no baseline.
            _allBaselineTables.Insert(0, NoBaselineContainer);
            //Copy baseline tables with standard reference for use with AbsoluteWithStdRef analysis type
            foreach (BaselineTableContainer baseTable in _allBaselineTables)
            {
                if (!string.IsNullOrEmpty(baseTable.StandardReferencePath)) { _baselineTablesWithStdRef.Add(baseTable); }
            }
            _baselineTablesWithStdRef.Insert(0, NoBaselineContainer);
            //Populate the baseline table list appropriately
            BaselineTablesList = (_thermExpCont.ThermExpAnalysisType == ThermalExpansionViewContainer.ThermalExpansionAnalysisType.AbsoluteWithRef)
                ? _baselineTablesWithStdRef : _allBaselineTables;
            //Now find the selected baseline table - then the list will update accordingly
            SelectedBaselineTable = NoBaselineContainer;
            // Matching is by exact path, and a saved path not found in the offered list leaves
            // none selected. Each assignment also runs the reference pairing in the
            // SelectedBaselineTable setter if the absolute-with-reference flag is already true.
            if (!string.IsNullOrEmpty(_thermExpCont.BaselineTable))
            {
                foreach (BaselineTableContainer baseTable in BaselineTablesList)
                {
                    if (baseTable.Path == _thermExpCont.BaselineTable)
                    {
                        SelectedBaselineTable = baseTable;
                        break;
                    }
                }
            }
        }

        private void SetupStdRefTablesList()
        {
            ObservableCollection<StdRefTableContainer> tablesList = new ObservableCollection<StdRefTableContainer>();
            // The empty sentinel is put at index 0. A saved path that matches exactly selects its
            // table; otherwise none is selected.
            tablesList = _docCommunicator.GetAllStdRefTables();
            tablesList.Insert(0, NoStdRefContainer);
            StdRefTablesList = tablesList;
            SelectedStdRefDataTable = NoStdRefContainer;
            if (!string.IsNullOrEmpty(_thermExpCont.StdRefDataTable))
            {
                foreach (StdRefTableContainer stdRef in StdRefTablesList)
                {
                    if (stdRef.Path == _thermExpCont.StdRefDataTable)
                    {
                        SelectedStdRefDataTable = stdRef;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The comparison table follows the same scheme from its own GetAllStdRefTables call and is
        /// saved as ComparisonRefTable.
        /// </summary>
        private void SetupComparisionTableList()
        {
            ObservableCollection<StdRefTableContainer> tablesList = new ObservableCollection<StdRefTableContainer>();
            tablesList = _docCommunicator.GetAllStdRefTables();
            tablesList.Insert(0, NoStdRefContainer);
            CompareToStdRefTablesList = tablesList;
            SelectedCompareTable = NoStdRefContainer;
            if (!string.IsNullOrEmpty(_thermExpCont.ComparisonRefTable))
            {
                foreach (StdRefTableContainer stdRef in CompareToStdRefTablesList)
                {
                    if (stdRef.Path == _thermExpCont.ComparisonRefTable)
                    {
                        SelectedCompareTable = stdRef;
                        break;
                    }
                }
            }
        }

        protected override bool TryToSaveView()    
        {
            try
            {
                LoadDataIntoContainer();
                // Validation messages go to the error handler, which decides whether to continue;
                // false ends the save without calling SetViewProperties.
                bool nextCmd = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateViewProperties(_thermExpCont));
                if (!nextCmd) { return false; }
                // SavedViewPath takes the path returned by the communicator.
                SavedViewPath = _docCommunicator.SetViewProperties(_thermExpCont.Path, _thermExpCont);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from loading, validating or saving is shown to the user and
                // reported as a failed save.
                _msgBox.ShowError("Issue encountered while saving view: " + ex.Message + "\n\nView not saved.");
            }
            return false;
        }

        private void LoadDataIntoContainer()
        {
            // This reverses the Setup methods. The sentinels are compared by reference and become
            // empty strings, and so does the stream point when streaming is unchecked.
            _thermExpCont.ViewName = Name;
            _thermExpCont.ThermExpAnalysisType = SelectedAnalysisType;
            _thermExpCont.SelectedMeasurementScans = GetSelectedMeasRegionPathList().ToArray();
            _thermExpCont.StreamDataAfterThisPoint = IsStreamChecked? SelectedStreamAfterThisPoint : "";
            _thermExpCont.BaselineTable = (SelectedBaselineTable == NoBaselineContainer) ? "" : SelectedBaselineTable.Path;
            _thermExpCont.StdRefDataTable = (SelectedStdRefDataTable == NoStdRefContainer) ? "" : SelectedStdRefDataTable.Path;
            _thermExpCont.ComparisonRefTable = (SelectedCompareTable == NoStdRefContainer) ? "" : SelectedCompareTable.Path;
            _thermExpCont.TempSlopeAvg = SelectedTemperatureSlopeAvg.Seconds;
            _thermExpCont.DilationAvgAndOutputInterval = SelectedDilationAvgAndOutputInterval.Seconds;
            LoadOffsetValues(_thermExpCont);
            _thermExpCont.CellCalibrationVersion = SelectedCellCalibrationVersion.FilePath;
            _thermExpCont.ProbeCalibrationVersion = SelectedProbeCalibrationVersion.FilePath;
        }

        protected override void CloseDialog()
        {
            // Reports success to the dialog through its DialogResult.
            _dlgHandle.DialogResult = true;
        }
    }
}
