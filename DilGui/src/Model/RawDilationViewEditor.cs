/*
 * Drives the raw dilation view dialog. There are three entry points: from a measurement scan, from
 * an existing view, or from defaults. Each loads a RawDilationViewContainer and then calls
 * Initialize, which fills the dialog state in a fixed order. The stream-after list is built from
 * the region check list, so that list must exist first. Changing the calibration selection type,
 * or any child check item, rebuilds the region list and the calibration lists. On save, the dialog
 * state is copied back into the container, validated and stored.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;

namespace DilGui.Model
{
    public class RawDilationViewEditor : BaseViewDialogEditor
    {
        private RawDilationViewContainer _rawDilCont;
		private IRawDilationViewDialog _dlgHandle;

        private CalibrationVersionSelectionType _selectedCalVersionSelectionType;

        public RawDilationViewEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;
            _rawDilCont = new RawDilationViewContainer();

            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;
        }

        /// <summary>
        /// Acts only on a real change: the region list is rebuilt with no selections, then the
        /// calibration lists are rebuilt around the currently chosen file paths.
        /// </summary>
        protected override CalibrationVersionSelectionType SelectedCalVersionSelectionType
        {
            get { return _selectedCalVersionSelectionType; }
            set
            {
                if (value != _selectedCalVersionSelectionType)
                {
                    _selectedCalVersionSelectionType = value;

                    List<string> selectedMeasurementScans = new List<string>();
                    SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.continuous, selectedMeasurementScans.ToArray());
                    RaisePropertyChanged("MeasRegionCheckList");

                    RaisePropertyChanged("SelectedCalVersionSelectionType");

                    SetupCellAndProbeCalibrationVersionsList(SelectedCellCalibrationVersion.FilePath, SelectedProbeCalibrationVersion.FilePath);
                }
            }
        }

        /// <summary>
        /// Runs for every property change of a check item, and rebuilds the list while keeping the
        /// scans that are currently checked.
        /// </summary>
        protected override void HandleChildItem(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);  // If the child's IsChecked changes, then update the string used to generated the "# selected" text in View.
            SetIsStreamCheckedIfRunningMeas(sender as CheckedListItem<MeasurementRegionContainer>);  // Once M.R. checkbox gets checked, check "Stream" checkbox

            // Typically the list of selected scans does not change when checking the box, therefore there is usually no need to refresh the scans list.
            // If we are currently Analyzing "Earliest", we need to refresh the list because the M.R. list does indeed change
            List<string> selectedMeasurementScans = GetSelectedScansFromMeasRegionCheckList();
            SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.continuous, selectedMeasurementScans.ToArray());
            RaisePropertyChanged("MeasRegionCheckList");

            SetupCellAndProbeCalibrationVersionsList(SelectedCellCalibrationVersion.FilePath, SelectedProbeCalibrationVersion.FilePath);
        }

        /// <summary>
        /// The scan is pre-selected only when IsMeasScanSampCellPropLengthZero returns false;
        /// otherwise the default selection is kept.
        /// </summary>
        public void InitializeFromMeasScan(IRawDilationViewDialog dlg, string measScanPath)
        {
            _rawDilCont = _docCommunicator.GetDefaultViewProperties("Raw Dilation") as RawDilationViewContainer;
            if (IsMeasScanSampCellPropLengthZero(measScanPath) == false)
            {
                List<string> selectedMeasurementScans = new List<string>() { measScanPath };
                _rawDilCont.SelectedMeasurementScans = selectedMeasurementScans.ToArray();
            }
            Initialize(dlg);
        }

        public void InitializeFromEdit(IRawDilationViewDialog dlg, string viewPath)
        {
            _rawDilCont = _docCommunicator.GetViewProperties(viewPath) as RawDilationViewContainer;
			Initialize(dlg);
		}

        public void InitializeFromDefault(IRawDilationViewDialog dlg)
        {
            _rawDilCont = _docCommunicator.GetDefaultViewProperties("Raw Dilation") as RawDilationViewContainer;
            Initialize(dlg);
        }

        /// <summary>
        /// Order matters: SetupStreamAfterList reads MeasRegionCheckList, which the call before it
        /// builds.
        /// </summary>
        private void Initialize(IRawDilationViewDialog dlg)
		{
			_dlgHandle = dlg;
			SetupViewName(_rawDilCont.ViewName);
            SetupCalibrationVersionSelectionType(_rawDilCont.SelectedMeasurementScans);
            SetupMeasScanCheckList(MeasurementRegionContainer.RegionType.continuous, _rawDilCont.SelectedMeasurementScans);
            SetupStreamAfterList();
            SetupOffsetType(_rawDilCont.OffsetMode, _rawDilCont.Offset);
            SetupCellAndProbeCalibrationVersionsList(_rawDilCont.CellCalibrationVersion, _rawDilCont.ProbeCalibrationVersion);
        }

        private void SetupStreamAfterList()
        {
            // "Beginning of File" is always the first choice, followed by one entry per region
            // name in check-list order.
            ObservableCollection<string> streamAfterList = new ObservableCollection<string>() { "Beginning of File" };

            foreach (CheckedListItem<MeasurementRegionContainer> chkItem in MeasRegionCheckList)
            {
                streamAfterList.Add(chkItem.Item.MeasurementRegionName);
            }
            StreamAfterList = streamAfterList;

            // A null or empty stored stream point means streaming is off; any other value is
            // restored as the selected point.
            if (String.IsNullOrEmpty(_rawDilCont.StreamDataAfterThisPoint) == true)
            {
                IsStreamChecked = false;
                SelectedStreamAfterThisPoint = null;
            }
            else
            {
                IsStreamChecked = true;
                SelectedStreamAfterThisPoint = _rawDilCont.StreamDataAfterThisPoint;
            }
        }

        /// <summary>
        /// Same flow as the merged editor: load, validate, then store and record SavedViewPath; any
        /// exception is shown and yields false.
        /// </summary>
        protected override bool TryToSaveView()
        {
            try
            {
                LoadDataIntoContainer();
                bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateViewProperties(_rawDilCont));
                if (success == false)
                {
                    return false;
                }
                SavedViewPath = _docCommunicator.SetViewProperties(_rawDilCont.Path, _rawDilCont);
                return true;
            }
            catch (Exception e)
            {
                _msgBox.ShowError("Issue encountered while saving view: " + e.Message + "\n\nView not saved.");
            }
            return false;
        }

        private void LoadDataIntoContainer()
        {
            _rawDilCont.ViewName = Name;
            _rawDilCont.SelectedMeasurementScans = GetSelectedMeasRegionPathList().ToArray();
            // An unchecked stream box is saved as an empty string, which SetupStreamAfterList
            // reads back as not streaming.
            _rawDilCont.StreamDataAfterThisPoint = (IsStreamChecked == true) ? SelectedStreamAfterThisPoint : "";
            LoadOffsetValues(_rawDilCont);
            // Both calibration selections must be non-null here, or the FilePath reads throw
            // inside TryToSaveView's catch.
            _rawDilCont.CellCalibrationVersion = SelectedCellCalibrationVersion.FilePath;
            _rawDilCont.ProbeCalibrationVersion = SelectedProbeCalibrationVersion.FilePath;
        }

        protected override void CloseDialog()
        {
            _dlgHandle.DialogResult = true;  // Async function has completed, ok to close the dialog now.
        }
    }
}
