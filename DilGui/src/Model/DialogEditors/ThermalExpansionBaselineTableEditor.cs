/*
 * Drives the dialog that builds a thermal-expansion baseline table against temperature, holding
 * its choices in the shared _baselineTableCont. InitializeFromDefault replaces that container with
 * the default parameters and fills every list and selection from it, so it must run before the
 * dialog is used. The two boolean analysis properties set SelectedAnalysisType, the description
 * text and whether a standard reference table can be picked. LoadDataIntoContainer later copies
 * the dialog's selections back into the container, and CloseDialog ends the dialog through the
 * handle saved during initialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DilGui.Model.DataContainers;
using DilGui.Properties;

namespace DilGui.Model.DialogEditors
{
    public class ThermalExpansionBaselineTableEditor : BaseBaselineTableEditor
    {
        /// <summary>
        /// The mode follows from the reference data: an empty ReferenceDataID means relative
        /// expansion, any other value means a standard reference baseline.
        /// </summary>
        public enum BaselineAnalysisType { BaselineWithStdRef, BaselineForRelativeExpansion    }

        public const string THERMEXP_BASELINE_STDREF_DESCRIPTION = "This analysis creates a Standard Reference Baseline Table for a known reference sample that can be used for generating absolute thermal expansion curves. You must specify both your raw scan data and standard reference data which provides the absolute reference curve.";
        public const string THERMEXP_BASELINE_NO_STDREF_DESCRIPTION = "This analysis creates a Baseline Table without using a known reference sample. This would be used if when creating a background table for subtraction in a thermal expansion view.";

        /// <summary>
        /// Set only by InitializeFromDefault, so CloseDialog fails if that call was skipped.
        /// </summary>
        private IBaselineTableVsTempDialog _dlgHandle;
        private BaselineAnalysisType _selectedAnalysisType;
        private bool _stdRefAnalysisSelected;
        private bool _relativeExpansionAnalysisSelected;
        private CalibrationVersionSelectionType _selectedCalVersionSelectionType;

        /// <summary>
        /// The empty container created here is only a placeholder; InitializeFromDefault replaces
        /// it, and StdRefTablesList stays null until then.
        /// </summary>
        public ThermalExpansionBaselineTableEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;
            _baselineTableCont = new BaselineGeneratorContainer();
            this._msgBox = inputMsgBox;
            this._errMsgHandler = inputErrMsgHandler;
        }

        public BaselineAnalysisType SelectedAnalysisType
        {
            get { return _selectedAnalysisType; }
            // Each mode writes its own description, and both notifications are raised because
            // BaselineTableTypeText has a private setter that raises none itself.
            set
            {
                _selectedAnalysisType = value;
                switch (value)
                {
                    case BaselineAnalysisType.BaselineWithStdRef:
                        BaselineTableTypeText = THERMEXP_BASELINE_STDREF_DESCRIPTION;
                        break;
                    case BaselineAnalysisType.BaselineForRelativeExpansion:
                        BaselineTableTypeText = THERMEXP_BASELINE_NO_STDREF_DESCRIPTION;
                        break;
                }
                RaisePropertyChanged("SelectedAnalysisType");
                RaisePropertyChanged("BaselineTableTypeText");
            }
        }

        public string BaselineTableTypeText { get; private set; }

        /// <summary>
        /// Raises no change event of its own, so the two selection setters raise
        /// IsStdRefDataTableEnabled themselves after writing it.
        /// </summary>
        public bool IsStdRefDataTableEnabled { get; set; }

        public bool StdRefAnalysisSelected
        {
            get { return _stdRefAnalysisSelected; }
            // Only a true value has side effects; setting false just stores the flag and does not
            // undo the mode chosen by the other property.
            set
            {
                _stdRefAnalysisSelected = value;
                if (value)
                {
                    SelectedAnalysisType = BaselineAnalysisType.BaselineWithStdRef;
                    IsStdRefDataTableEnabled = true;
                    RaisePropertyChanged("IsStdRefDataTableEnabled");
                }
            }
        }

        public bool RelativeExpansionAnalysisSelected
        {
            get { return _relativeExpansionAnalysisSelected; }
            set
            {
                _relativeExpansionAnalysisSelected = value;
                if (value)
                {
                    SelectedAnalysisType = BaselineAnalysisType.BaselineForRelativeExpansion;
                    IsStdRefDataTableEnabled = false;
                    // Forcing the NoStdRefContainer entry makes LoadDataIntoContainer write a null
                    // ReferenceDataID for this mode.
                    SelectedStdRefDataTable = NoStdRefContainer;
                    RaisePropertyChanged("IsStdRefDataTableEnabled");
                    RaisePropertyChanged("SelectedStdRefDataTable");
                }
            }
        }

        protected override CalibrationVersionSelectionType SelectedCalVersionSelectionType
        {
            get { return this._selectedCalVersionSelectionType; }
            set
            {
                // Returning on an unchanged value avoids rebuilding the lists and clearing the
                // checked scans for nothing.
                if (value == _selectedCalVersionSelectionType)
                {
                    return;
                }
                _selectedCalVersionSelectionType = value;
                List<string> former = new List<string>();
                // Passing an empty array rebuilds the scan check list with no scans checked, so a
                // change of calibration selection type drops earlier scan choices.
                SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.vsT, former.ToArray());
                RaisePropertyChanged("MeasRegionCheckList");
                RaisePropertyChanged("SelectedCalVersionSelectionType");
                // Needs both calibration selections to be non-null, because their FilePath values
                // keep the current choices when the lists are rebuilt.
                this.SetupCellAndProbeCalibrationVersionsList(this.SelectedCellCalibrationVersion.FilePath, this.SelectedProbeCalibrationVersion.FilePath);
            }
        }

        /// <summary>
        /// Unlike the calibration type setter, this rebuild keeps the current state: it reads the
        /// checked scans, slope average and calibration paths first and passes them back in, so a
        /// child change refreshes the lists without losing selections.
        /// </summary>
        protected override void HandleChildItem(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            this.SetupTempSlopeAveragingList(this.SelectedTemperatureSlopeAvg.Seconds);
            List<string> selectedScansFromMeasRegionCheckList = this.GetSelectedScansFromMeasRegionCheckList();
            this.SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.vsT, selectedScansFromMeasRegionCheckList.ToArray());
            this.RaisePropertyChanged("MeasRegionCheckList");
            this.SetupCellAndProbeCalibrationVersionsList(this.SelectedCellCalibrationVersion.FilePath, this.SelectedProbeCalibrationVersion.FilePath);
        }


        public StdRefTableContainer SelectedStdRefDataTable { get; set; }

        public ObservableCollection<StdRefTableContainer> StdRefTablesList { get; private set; }

        /// <summary>
        /// Order matters: the container must be loaded first because every later step reads it. The
        /// selection type is set up from the region paths before the scan check list that depends
        /// on it is built.
        /// </summary>
        public void InitializeFromDefault(IBaselineTableVsTempDialog dlg)
        {
            _baselineTableCont = _docCommunicator.GetDefaultGenerateBaselineParams("T");
            _dlgHandle = dlg;
            this.SetupAnalysisType();
            this.SetupNumberOfPoints(this._baselineTableCont.PointCount);
            this.SetupStdRefTablesList();
            this.SetupCalibrationVersionSelectionType(this._baselineTableCont.MeasureRegionPaths);
            this.SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.vsT, this._baselineTableCont.MeasureRegionPaths);
            this.SetupTempSlopeAveragingList(this._baselineTableCont.SlopeAverage);
            this.SetupDilationAvgAndOutputIntervalList(this._baselineTableCont.DilationAveragingAndOutputInterval);
            this.SetupBaselineTablesList();
            this.SetupNewVsOverwriteName(this._baselineTableCont.TableName);
            this.SetupCellAndProbeCalibrationVersionsList(this._baselineTableCont.CellCalibrationVersionPath, this._baselineTableCont.ProbeCalibrationVersionPath);
        }

        private void SetupAnalysisType()
        {
            // A null or empty ReferenceDataID selects relative expansion; anything else selects
            // the standard reference mode.
            if (string.IsNullOrEmpty(this._baselineTableCont.ReferenceDataID))  
            {
                RelativeExpansionAnalysisSelected = true;
                return;
            }
                StdRefAnalysisSelected = true;
        }


        private void SetupStdRefTablesList()
        {
            ObservableCollection<StdRefTableContainer> stdRefTableCollection = new ObservableCollection<StdRefTableContainer>();
            // The empty collection made above is discarded at once; the one returned here gets the
            // NoStdRefContainer entry inserted at index 0, so "no reference" is always the first
            // choice.
            stdRefTableCollection = this._docCommunicator.GetAllStdRefTables();
            stdRefTableCollection.Insert(0, NoStdRefContainer);
            this.StdRefTablesList = stdRefTableCollection;
            if(string.IsNullOrEmpty(this._baselineTableCont.ReferenceDataID))
            {
                // Normalizes an empty string to null, so the container uses null alone for "no
                // reference".
                this._baselineTableCont.ReferenceDataID = null;
                this.SelectedStdRefDataTable = NoStdRefContainer;
                return;
            }
            // There is no break, so if several tables share the path the last one wins; if none
            // match, the selection is left as it was.
            foreach(var item in this.StdRefTablesList)
            {
                if(item.Path==this._baselineTableCont.ReferenceDataID)
                {
                    this.SelectedStdRefDataTable = item;
                }
            }
        }


        protected override void LoadDataIntoContainer()
        {
            _baselineTableCont.BaselineType = BaselineType.ThermalExpansion;
            // With a new name the typed Name is used; otherwise the name of the existing table
            // being overwritten is used.
            _baselineTableCont.TableName = IsNewNameEnabled ? Name : SelectedBaselineTable.TableName;
            _baselineTableCont.MeasureRegionPaths = GetSelectedMeasRegionPathList().ToArray();
            _baselineTableCont.PointCount = NumberOfPoints;
            // The object casts force a reference-identity test against the sentinel, so the "no
            // reference" choice is saved as null and any real table as its Path.
            _baselineTableCont.ReferenceDataID = ((object)SelectedStdRefDataTable == (object)NoStdRefContainer) ?
                null :
                SelectedStdRefDataTable.Path;
            // Slope average and output interval are stored as single-precision seconds.
            _baselineTableCont.SlopeAverage = Convert.ToSingle(SelectedTemperatureSlopeAvg.Seconds);
            _baselineTableCont.DilationAveragingAndOutputInterval = Convert.ToSingle(this.SelectedDilationAvgAndOutputInterval.Seconds);
            _baselineTableCont.CellCalibrationVersionPath = this.SelectedCellCalibrationVersion.FilePath;
            _baselineTableCont.ProbeCalibrationVersionPath = this.SelectedProbeCalibrationVersion.FilePath;
        }

        protected override void CloseDialog()
        {
            // Setting DialogResult to true closes the dialog as accepted.
            _dlgHandle.DialogResult = true;
        }
    }
}
