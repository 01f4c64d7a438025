/*
 * Dialog model that calculates a new cell constant from two measurement regions, each paired with
 * a standard reference table and a cell calibration version, and optionally writes the result into
 * the cell's current calibration. Initialize resolves the given path to a cell serial number,
 * builds the region and calibration lists for that cell, finds the current calibration and fills
 * in default selections. CalculateNewCellConstValue then copies the selections and temperatures
 * into _cellConstCont, validates them and starts the calculation through the doc communicator,
 * polls until results arrive, asks the user before writing, and reloads the calibration list.
 * Initialize must run before calculating, because the defaults, the lists and the current
 * calibration are all set there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DilGui.Model.DataContainers;
using System.Windows;

namespace DilGui.Model
{
    public class CalcNewCellConstEditor : BaseDialogEditor
    {
        #region Messages to user

        const string INFORMATION_STRING = "This procedure is used to calculate the cell constant (mm/imbalance unit) for the dilatometer cell and update the current cell calibration. In order to perform this calculation, you must perform two (not necessarily calibrated) thermal expansion measurements on standard reference samples that are very close to the same length. For example, Fused Silica for sample #1 and Copper for sample #2. You also need to specify the standard reference data for each scan and the Comparison Temperature to be used.";

        #endregion

        #region Public properties

        /// <summary>
        /// Exposes the fixed instruction text for the view to show.
        /// </summary>
        public string InfoString { get { return INFORMATION_STRING; } }

        public const string PLEASE_WAIT = "Please wait...";
        public const string CALCULATE = "Calculate";
        private string _calcButtonTitle;
        /// <summary>
        /// Doubles as the busy indicator: the PLEASE_WAIT title disables the button, and any other
        /// title enables it.
        /// </summary>
        public string CalcButtonTitle
        {
            get
            {
                return _calcButtonTitle;
            }
            set
            {
                _calcButtonTitle = value;
                RaisePropertyChanged("CalcButtonTitle");
                if (value == PLEASE_WAIT)
                {
                    CalcButtonEnabled = false;
                }
                else
                {
                    CalcButtonEnabled = true;
                }            
            }
        }

        private bool _calcButtonEnabled = true;

        public bool CalcButtonEnabled
        {
            get
            {
                return _calcButtonEnabled;
            }
            set
            {
                _calcButtonEnabled = value;
                RaisePropertyChanged("CalcButtonEnabled");
            }
        }

        public StdRefTableContainer SelectedStdRefDataTableForSamp1 { get; set; }
        public StdRefTableContainer SelectedStdRefDataTableForSamp2 { get; set; }

        /// <summary>
        /// Replaced in SetupStdRefTablesList without a change notification.
        /// </summary>
        public ObservableCollection<StdRefTableContainer> StdRefTablesList { get; private set; }

        public MeasurementRegionContainer SelectedMeasRegContForSamp1 { get; set; }
        public MeasurementRegionContainer SelectedMeasRegContForSamp2 { get; set; }

        public ObservableCollection<MeasurementRegionContainer> MeasRegionList { get; private set; }

        private CalibrationVersionsContainer _selectedCellCalVersionForSamp1;
        public CalibrationVersionsContainer SelectedCellCalVersionForSamp1
        {
            get
            {
                return _selectedCellCalVersionForSamp1;
            }
            set
            {
                _selectedCellCalVersionForSamp1 = value;                
                RaisePropertyChanged("SelectedCellCalVersionForSamp1");
            }
        }

        private CalibrationVersionsContainer _selectedCellCalVersionForSamp2;
        public CalibrationVersionsContainer SelectedCellCalVersionForSamp2
        {
            get
            {
                return _selectedCellCalVersionForSamp2;
            }
            set
            {
                _selectedCellCalVersionForSamp2 = value;
                RaisePropertyChanged("SelectedCellCalVersionForSamp2");
            }
        }

        private ObservableCollection<CalibrationVersionsContainer> _cellCalVersionList;
        /// <summary>
        /// The whole list is replaced on initialization and after a new calibration is saved, so
        /// the setter raises a change notification for the view.
        /// </summary>
        public ObservableCollection<CalibrationVersionsContainer> CellCalVersionList
        {
            get
            {
                return _cellCalVersionList;
            }
            private set
            {
                _cellCalVersionList = value;
                RaisePropertyChanged("CellCalVersionList");
            }
        }

        /// <summary>
        /// Paths of the vsT measurement regions that belong to the current cell. They are used to
        /// ask for the matching calibration versions.
        /// </summary>
        public List<string> ListOfRelevantMeasScanPaths
        {
            get;
            set;
        }

        /// <summary>
        /// Comes from the listed calibration marked IsCurrent. If none is marked, it keeps its
        /// previous value, which is null on first use, and is the object whose CellConstant is
        /// overwritten when the user accepts.
        /// </summary>
        public CellCalibrationContainer CurrentCellCalCont
        {
            get;
            private set;
        }

        public double LowTemperature
        {
            get;
            set;
        }

        public double HighTemperature
        {
            get;
            set;
        }

        private double _currCellConst;

        public double CurrCellConstant
        {
            get
            {
                return _currCellConst;
            }
            private set
            {
                _currCellConst = value;
                RaisePropertyChanged("CurrCellConstant");
            }
        }

        public double NewCellConstant
        {
            get;
            private set;
        }

        private string _cellSerialNumber = "";

        public string CellSerialNumber
        {
            get
            {
                return _cellSerialNumber;
            }
            // Only the combined label is announced; the label text is rebuilt from this value.
            set
            {
                _cellSerialNumber = value;
                RaisePropertyChanged("CellConstLabelWithCellSerialNumber");
            }
        }

        public string CellConstLabelWithCellSerialNumber
        {
            get
            {
                string retStr = "Current Cell Constant (" + CellSerialNumber + "):";
                return retStr;
            }
        }

        #endregion

        /// <summary>
        /// Creates empty collections so the view has non-null lists to bind to before Initialize
        /// runs.
        /// </summary>
        public CalcNewCellConstEditor(DocCommunicator inputCommunicator,
                                        IMsgBox inputMsgBox,
                                        IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputCommunicator;
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;
            _cellConstCont = new CalcCellConstContainer();
            StdRefTablesList = new ObservableCollection<StdRefTableContainer>();
            MeasRegionList = new ObservableCollection<MeasurementRegionContainer>();
            CellCalVersionList = new ObservableCollection<CalibrationVersionsContainer>();
            ListOfRelevantMeasScanPaths = new List<string>();
        }

        #region Initialization

        private DataContainers.CalcCellConstContainer _cellConstCont;
        private ICalcNewCellConstantDialog _dlgHandle;
        
        /// <summary>
        /// The path is tested in this order: a sample cell property path, then a measurement region
        /// path, then a cell calibration file path. Anything else throws ArgumentException. The
        /// lists are cleared first, but the Selected properties are not, so selections from an
        /// earlier call survive and SetupTheSelectedItems only fills the ones that are null.
        /// </summary>
        public void Initialize(ICalcNewCellConstantDialog dlg, string sampleOrMeasScanOrCellCalPath)
        {
            _dlgHandle = dlg;
            ListOfRelevantMeasScanPaths.Clear();
            MeasRegionList.Clear();
            CellCalVersionList.Clear();
            CellSerialNumber = "";
            CalcButtonTitle = CALCULATE;
            // Replaces the parameter container with the default parameters; the high and low
            // temperatures are read from it later in this method.
            _cellConstCont = _docCommunicator.GetDefaultCalcCellConstParams();

            ObservableCollection<string> sampleCellPropPathsListFromDoc = _docCommunicator.GetListOfSampleCellProperties();
            ObservableCollection<string> measRegionsListFromDoc = _docCommunicator.GetListOfMeasurementRegions();
            ObservableCollection<CalibrationVersionsContainer> cellCalListFromDoc = _docCommunicator.GetListOfCellCalibrations(null);

            if (sampleCellPropPathsListFromDoc.Contains(sampleOrMeasScanOrCellCalPath))
            {
                SampleCellPropContainer sampleCellProps = _docCommunicator.GetSampleCellProperties(sampleOrMeasScanOrCellCalPath);
                SetCellSnAndCreateMeasRegListAndCellCalVersionList(sampleCellProps.CellSerialNumber);
            }
            else if (measRegionsListFromDoc.Contains(sampleOrMeasScanOrCellCalPath))
            {
                MeasurementRegionContainer measRegCont = _docCommunicator.GetMeasurementRegionProperties(sampleOrMeasScanOrCellCalPath);
                SampleCellPropContainer sampleCellProps = _docCommunicator.GetSampleCellProperties(measRegCont.SamplePropertiesId);
                SetCellSnAndCreateMeasRegListAndCellCalVersionList(sampleCellProps.CellSerialNumber);
                // When opened from a measurement region, that region becomes sample 1's selection
                // so that SetupTheSelectedItems does not replace it with the first region.
                foreach(MeasurementRegionContainer measReg in MeasRegionList)
                {
                    if (measReg.Path == sampleOrMeasScanOrCellCalPath)
                    {
                        SelectedMeasRegContForSamp1 = measReg;
                        break;
                    }
                }
            }
            else if (cellCalListFromDoc.Any(x => x.FilePath == sampleOrMeasScanOrCellCalPath))
            {
                // The Any check above guarantees a match, so cellSN is always assigned from the
                // list here.
                string cellSN = "";
                foreach (CalibrationVersionsContainer cellCal in cellCalListFromDoc)
                {
                    if (cellCal.FilePath == sampleOrMeasScanOrCellCalPath)
                    {
                        cellSN = cellCal.SerialNumber;
                        break;
                    }
                }
                SetCellSnAndCreateMeasRegListAndCellCalVersionList(cellSN);
            }
            else
            {
                string errMsg = "Unable to initalize dialog from path: " + sampleOrMeasScanOrCellCalPath + ". This path is not a sample cell property path, a measurement region path, nor a current cell calibration path.";
                throw new ArgumentException(errMsg);
            }

            // Order matters: SetupCurrentCellConstant walks the CellCalVersionList built above,
            // and SetupTheSelectedItems defaults from all three lists, so it must come last.
            SetupStdRefTablesList();
            SetupHighAndLowTemperatures();
            SetupCurrentCellConstant();
            SetupTheSelectedItems();
        }

        private void SetCellSnAndCreateMeasRegListAndCellCalVersionList(string cellSerialNumber)
        {
            CellSerialNumber = cellSerialNumber;
            CreateMeasRegListFromCellSerialNumber(cellSerialNumber);
            // Must follow CreateMeasRegListFromCellSerialNumber, because it uses the region paths
            // that call collects.
            CellCalVersionList = _docCommunicator.GetListOfCellCalibrations(ListOfRelevantMeasScanPaths);
        }

        /// <summary>
        /// For every sample cell property whose serial number matches, adds each vsT measurement
        /// region whose SamplePropertiesId equals that property's path. Regions of other types are
        /// skipped. The method appends without clearing, so Initialize clears the lists before
        /// calling it.
        /// </summary>
        private void CreateMeasRegListFromCellSerialNumber(string cellSerialNumber)
        {
            ObservableCollection<SampleCellPropContainer> sampCellProps = _docCommunicator.GetAllSampCellProps();
            ObservableCollection<MeasurementRegionContainer> measRegConts = _docCommunicator.GetAllMeasurementRegions();
            foreach (SampleCellPropContainer sampCellProp in sampCellProps)
            {
                if (sampCellProp.CellSerialNumber == cellSerialNumber)
                {
                    foreach (MeasurementRegionContainer measRegCont in measRegConts)
                    {
                        if ((measRegCont.MeasRegionType == MeasurementRegionContainer.RegionType.vsT) && (measRegCont.SamplePropertiesId == sampCellProp.Path))
                        {
                            MeasRegionList.Add(measRegCont);
                            ListOfRelevantMeasScanPaths.Add(measRegCont.Path);
                        }
                    }
                }
            }
        }

        private void SetupStdRefTablesList()
        {
            ObservableCollection<StdRefTableContainer> tblList = new ObservableCollection<StdRefTableContainer>();
            tblList = _docCommunicator.GetAllStdRefTables();            
            StdRefTablesList = tblList;
        }

        /// <summary>
        /// A null or empty path returns the first table, which throws if the list is empty.
        /// Otherwise it returns the last table whose path matches, or null if none does.
        /// </summary>
        private StdRefTableContainer GetSelectedStdRefContainerForGivenPath(string path)
        {
            StdRefTableContainer stdRefCont = null;
            if (string.IsNullOrEmpty(path))
            {
                stdRefCont = StdRefTablesList[0];
            }
            else
            {
                foreach (StdRefTableContainer tableCont in StdRefTablesList)
                {
                    if (tableCont.Path == path)
                    {
                        stdRefCont = tableCont;
                    }
                }
            }
            return stdRefCont;
        }

        private void SetupHighAndLowTemperatures()
        {
            HighTemperature = _cellConstCont.HighTemperature;
            LowTemperature = _cellConstCont.LowTemperature;
        }

        /// <summary>
        /// Fetches each listed calibration in turn and stops at the first one marked IsCurrent. If
        /// none is current, CurrentCellCalCont and CurrCellConstant keep their earlier values.
        /// </summary>
        private void SetupCurrentCellConstant()
        {            
            foreach (CalibrationVersionsContainer cellCalVersion in CellCalVersionList)
            {
                CellCalibrationContainer cont = _docCommunicator.GetCellCalibration(cellCalVersion.FilePath);
                if (cont.IsCurrent)
                {
                    CurrentCellCalCont = cont;
                    CurrCellConstant = cont.CellConstant;
                    break;
                }
            }            
        }

        /// <summary>
        /// Every null selection defaults to the first entry of its list, so both samples start on
        /// the same region, table and version unless one was set earlier. Empty lists leave the
        /// selection null, and LoadDataIntoContainer would then fail inside the calculation's try
        /// block.
        /// </summary>
        private void SetupTheSelectedItems()
        {
            if (SelectedMeasRegContForSamp1 == null)
            {
                if ((MeasRegionList != null) && (MeasRegionList.Count != 0))
                {
                    SelectedMeasRegContForSamp1 = MeasRegionList.First();
                }
            }
            
            if (SelectedStdRefDataTableForSamp1 == null)
            {
                if ((StdRefTablesList != null) && (StdRefTablesList.Count != 0))
                {
                    SelectedStdRefDataTableForSamp1 = StdRefTablesList.First();
                }
            }

            if (SelectedCellCalVersionForSamp1 == null)
            {
                if ((CellCalVersionList != null) && (CellCalVersionList.Count != 0))
                {
                    SelectedCellCalVersionForSamp1 = CellCalVersionList.First();
                }
            }

            if (SelectedMeasRegContForSamp2 == null)
            {
                if ((MeasRegionList != null) && (MeasRegionList.Count != 0))
                {
                    SelectedMeasRegContForSamp2 = MeasRegionList.First();
                }
            }

            if (SelectedStdRefDataTableForSamp2 == null)
            {
                if ((StdRefTablesList != null) && (StdRefTablesList.Count != 0))
                {
                    SelectedStdRefDataTableForSamp2 = StdRefTablesList.First();
                }
            }

            if (SelectedCellCalVersionForSamp2 == null)
            {
                if ((CellCalVersionList != null) && (CellCalVersionList.Count != 0))
                {
                    SelectedCellCalVersionForSamp2 = CellCalVersionList.First();
                }
            }
        }

        #endregion

        #region Calculate

        /// <summary>
        /// The PLEASE_WAIT title disables the button while the calculation runs. The title is
        /// restored before the result is checked, so the button comes back even when the
        /// calculation fails.
        /// </summary>
        public void CalculateNewCellConstValue()
        {
            CalcButtonTitle = PLEASE_WAIT;
            bool success = TryToCalculateNewCellConstValue();
            CalcButtonTitle = CALCULATE;
            if (success == false)
            {
                return;
            }
            success = TryToSetNewCellCalibration();
            if (success == false)
            {
                return;
            }
            string msg = "Successfully created new Cell Calibration.";
            _msgBox.ShowInfo(msg);

            RefreshDialog();
        }

        /// <summary>
        /// Shows the new constant as current and reloads the version list. Both samples then select
        /// its first entry, which requires the reloaded list to be non-empty.
        /// </summary>
        private void RefreshDialog()
        {
            CurrCellConstant = NewCellConstant;
            CellCalVersionList = _docCommunicator.GetListOfCellCalibrations(ListOfRelevantMeasScanPaths);
            SelectedCellCalVersionForSamp1 = CellCalVersionList.First();
            SelectedCellCalVersionForSamp2 = CellCalVersionList.First();
        }

        /// <summary>
        /// Busy-waits while pumping the Windows Forms message queue with DoEvents, so the dialog
        /// keeps repainting during polling on the same thread.
        /// </summary>
        private void WaitNMilleseconds(int mSeconds)
        {
            DateTime waitUntil = DateTime.Now.AddMilliseconds(mSeconds);
            while (DateTime.Now < waitUntil)
            {
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Validation and start-up each go through the error handler and stop at the first failure.
        /// After that, the method polls the doc communicator for results.
        /// </summary>
        private bool TryToCalculateNewCellConstValue()
        {
            try
            {
                LoadDataIntoContainer();

                bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateCalcCellConstParams(_cellConstCont));
                if (success == false)
                {
                    return false;
                }

                success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.CalcCellConstParams(_cellConstCont));
                if (success == false)
                {
                    return false;
                }

                bool isStillCalculating = true;
                Dictionary<string, object> resultsObj = new Dictionary<string, object>();
                //Set timeout for 10 minutes:
                int timeoutInMs = 600000;
                // The counter adds only the sleep time, not the time spent in each poll. With
                // these numbers, 1200 polls bring it to exactly 600000, which is not greater than
                // the limit, so a 1201st poll runs before the timeout is flagged at 600500.
                int sleepInMs = 500;
                int timeoutCounter = 0;
                bool hasTimedOut = false;
                while (isStillCalculating)
                {
                    if (timeoutCounter > timeoutInMs)
                    {
                        hasTimedOut = true;
                        isStillCalculating = false;
                    }
                    else
                    {
                        WaitNMilleseconds(sleepInMs);
                        timeoutCounter = timeoutCounter + sleepInMs;
                        resultsObj = _docCommunicator.GetCalcCellConstResults();
                        // A null result, or one without run_status, just keeps the loop polling.
                        if (resultsObj != null)
                        {
                            if (resultsObj.ContainsKey("run_status"))
                            {
                                // The value is cast to string, so a non-string status throws, and
                                // the catch below reports it.
                                if ((string)resultsObj["run_status"] == "complete")
                                {
                                    isStillCalculating = false;
                                }
                            }
                        }
                    }
                }

                // The last result is checked even after a timeout. A result that has cell_constant
                // therefore succeeds, while a completed run without it reports that no value was
                // returned.
                if (resultsObj != null)
                {
                    if (resultsObj.ContainsKey("cell_constant"))
                    {
                        NewCellConstant = Convert.ToDouble(resultsObj["cell_constant"]);
                        return true;
                    }
                }
                string errMsg = "Error: ";
                if (hasTimedOut == true)
                {
                    errMsg += "DOC timed out while calculating cell constant.";
                }
                else
                {
                    errMsg += "DOC did not return cell constant value.";
                }
                _msgBox.ShowError(errMsg);
            }
            catch (Exception e)
            {
                _msgBox.ShowError("Issue encountered while trying to calculate new cell constant: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Answering No returns false silently. Answering Yes writes the new constant into
        /// CurrentCellCalCont before sending it, so the in-memory object holds the new value even
        /// if SetCellCalibration then fails.
        /// </summary>
        private bool TryToSetNewCellCalibration()
        {
            try
            {
                string warningMsg = "Calculated value for new cell constant is:\n\n\t " + NewCellConstant;
                warningMsg += "\n\nWould you like to update the current calibration file for " + CellSerialNumber + " with the new value? Click \"Yes\" to update the value and \"No\" to keep the old value.";
                MessageBoxResult result = _msgBox.AskYesNo(warningMsg);
                if (result == MessageBoxResult.Yes)
                {
                    CurrentCellCalCont.CellConstant = NewCellConstant;
                    bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.SetCellCalibration(CurrentCellCalCont));
                    if (success)
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                _msgBox.ShowError("Issue encountered while trying to cset the new cell calibration: " + e.Message + "\n\nNew calibration not created.");
            }
            return false;
        }

        /// <summary>
        /// Copies the six selected paths and the two temperatures into the parameter container. Any
        /// null selection throws here, inside TryToCalculateNewCellConstValue's try block.
        /// </summary>
        private void LoadDataIntoContainer()
        {
            _cellConstCont.MeasureRegion1Path = SelectedMeasRegContForSamp1.Path;
            _cellConstCont.ReferenceData1Path = SelectedStdRefDataTableForSamp1.Path;
            _cellConstCont.CellCalVersion1Path = SelectedCellCalVersionForSamp1.FilePath;

            _cellConstCont.MeasureRegion2Path = SelectedMeasRegContForSamp2.Path;
            _cellConstCont.ReferenceData2Path = SelectedStdRefDataTableForSamp2.Path;
            _cellConstCont.CellCalVersion2Path = SelectedCellCalVersionForSamp2.FilePath;

            _cellConstCont.HighTemperature = HighTemperature;
            _cellConstCont.LowTemperature = LowTemperature;
        }

        /// <summary>
        /// Uses the dialog handle stored by Initialize.
        /// </summary>
        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }

        #endregion
        
    }

}
