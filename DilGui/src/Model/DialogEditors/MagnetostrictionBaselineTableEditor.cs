/*
 * Drives the dialog that generates a magnetostriction (vs-field) baseline table, using list
 * helpers from the base editor. InitializeFromDefault fetches default parameters and fills every
 * list from them: point count, calibration selection type, vsH scans, slope averaging, output
 * interval, existing tables, name choice and cell/probe calibration versions. Later changes to the
 * selection type or to a child item rebuild the dependent lists. LoadDataIntoContainer gathers the
 * selections into the container that CloseDialog's caller submits.
 */
using System;
using System.Collections.Generic;
using DilGui.Model.DataContainers;

namespace DilGui.Model.DialogEditors
{
    public class MagnetostrictionBaselineTableEditor : BaseBaselineTableEditor
    {
        private IBaselineTableVsFieldDialog _dlgHandle;

        #region Consturctors
        public MagnetostrictionBaselineTableEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;
            _baselineTableCont = new BaselineGeneratorContainer();
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;
        }
        #endregion

        #region Public Methods
        BaseForViewAndBaselineEditors.CalibrationVersionSelectionType _selectedCalVersionSelectionType;
        /// <summary>
        /// Changing the calibration-version selection type clears the checked scans, because it
        /// rebuilds the vsH scan list from an empty array. It then refreshes the cell and probe
        /// version lists, keeping the current paths selected.
        /// </summary>
        protected override BaseForViewAndBaselineEditors.CalibrationVersionSelectionType SelectedCalVersionSelectionType
        {
            get
            {
                return _selectedCalVersionSelectionType;
            }
            set
            {
                // Returning early on an unchanged value stops a repeated assignment from wiping
                // the user's scan selection.
                if (value == _selectedCalVersionSelectionType)
                    return;

                _selectedCalVersionSelectionType = value;

                var allScansSelectedList = new List<string>();
                SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.vsH, allScansSelectedList.ToArray());
                RaisePropertyChanged("MeasRegionCheckList");
                RaisePropertyChanged("SelectedCalVersionSelectionType");

                //update cell and probe list
                SetupCellAndProbeCalibrationVersionsList(SelectedCellCalibrationVersion.FilePath, SelectedProbeCalibrationVersion.FilePath);
            }
        }

        /// <summary>
        /// Runs when a child item reports a change. It forwards the property name, then rebuilds
        /// the slope, scan and calibration lists. Each rebuild is seeded with the current selection
        /// (slope seconds, checked scans, file paths), so choices survive the rebuild.
        /// </summary>
        protected override void HandleChildItem(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            SetupFieldSlopeAveragingList(SelectedFieldSlopeAvg.Seconds);

            var tempSelectedList = GetSelectedScansFromMeasRegionCheckList();
            SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.vsH, tempSelectedList.ToArray());
            RaisePropertyChanged("MeasRegionCheckList");

            SetupCellAndProbeCalibrationVersionsList(SelectedCellCalibrationVersion.FilePath, SelectedProbeCalibrationVersion.FilePath);
        }

        public void InitializeFromDefault(IBaselineTableVsFieldDialog dlg)
        {
            // "H" asks for the vs-field defaults. The region paths it returns both choose the
            // selection type and preselect scans in the check list.
            _baselineTableCont = _docCommunicator.GetDefaultGenerateBaselineParams("H");
            
            _dlgHandle = dlg;
            SetupNumberOfPoints(_baselineTableCont.PointCount);
            SetupCalibrationVersionSelectionType(_baselineTableCont.MeasureRegionPaths);
            SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.vsH, _baselineTableCont.MeasureRegionPaths);            
            SetupFieldSlopeAveragingList(_baselineTableCont.SlopeAverage);
            SetupDilationAvgAndOutputIntervalList(_baselineTableCont.DilationAveragingAndOutputInterval);
            SetupBaselineTablesList();
            SetupNewVsOverwriteName(_baselineTableCont.TableName);
            SetupCellAndProbeCalibrationVersionsList(_baselineTableCont.CellCalibrationVersionPath, _baselineTableCont.ProbeCalibrationVersionPath);
        }

        protected override void LoadDataIntoContainer()
        {
            // ReferenceDataID is forced to null, and the averaging values are converted from
            // seconds to float as the container expects.
            _baselineTableCont.BaselineType = DataContainers.BaselineType.Magnetostriction;
            // With a new name enabled, the typed Name is used. Otherwise the name of the chosen
            // existing table is reused, so that table is the target.
            _baselineTableCont.TableName = (IsNewNameEnabled) ? Name : SelectedBaselineTable.TableName;
            _baselineTableCont.MeasureRegionPaths = GetSelectedMeasRegionPathList().ToArray();
            _baselineTableCont.PointCount = NumberOfPoints;
            _baselineTableCont.ReferenceDataID = null;
            _baselineTableCont.SlopeAverage = Convert.ToSingle(SelectedFieldSlopeAvg.Seconds);
            _baselineTableCont.DilationAveragingAndOutputInterval = Convert.ToSingle(SelectedDilationAvgAndOutputInterval.Seconds);
            _baselineTableCont.CellCalibrationVersionPath = SelectedCellCalibrationVersion.FilePath;
            _baselineTableCont.ProbeCalibrationVersionPath = SelectedProbeCalibrationVersion.FilePath;
        }

        protected override void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
        #endregion
    }
}
