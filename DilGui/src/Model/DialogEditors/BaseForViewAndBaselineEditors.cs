/*
 * Provides the shared view-model logic for dialogs that pick measurement scans: it builds a
 * checkable scan list, chooses cell and probe calibration versions, and offers averaging-time
 * choices with estimated resolution. SetupCalibrationVersionSelectionType uses the selected scan
 * paths to decide how strictly scans must share serial numbers and calibration versions.
 * SetupMeasScanCheckList then fills MeasRegionCheckList under that rule, and
 * SetupCellAndProbeCalibrationVersionsList fills the version lists from the checked items. The
 * slope-averaging setups read the checked items to estimate scan rates for their labels. All
 * document data comes through _docCommunicator, and derived editors supply the selection type and
 * react to item changes through HandleChildItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using DilGui.Model.DataContainers;
using System.IO;

namespace DilGui.Model.DialogEditors
{
    /// <summary>
    /// Derived editors must implement SelectedCalVersionSelectionType, which the setup methods here
    /// read and write, and HandleChildItem, which is attached to every item added to
    /// MeasRegionCheckList.
    /// </summary>
    public abstract class BaseForViewAndBaselineEditors : BaseDialogEditor
    {
        #region Constants

        /// <summary>
        /// Display texts for the three CalibrationVersionSelectionType values.
        /// SelectedCalVerSelectTypeStr converts between text and enum by exact string match, so
        /// editing a text changes both what is shown and what is accepted.
        /// </summary>
        public const string CAL_VERSION_ONE_SN_ONE_VERSION = "Allow only scans with the same cell/probe calibration versions [Recommended]";
        public const string CAL_VERSION_ONE_SN_ALL_VERSIONS = "Allow scans with different calibration versions for the same cell/probe serial number";
        public const string CAL_VERSION_ALL_SN_ALL_VERSIONS = "Allow scans with any cell/probe calibration [Be careful!]";

        /// <summary>
        /// The numeric order of the values matches the order of the texts in
        /// CalVersionAvailableList.
        /// </summary>
        public enum CalibrationVersionSelectionType
        {
            OneSerialNumOneVersion = 0,  // Default, since this is the safest and most accurate, allowed only scans with the same cell/probe calibration version.
            OneSerialNumberAllVersions,  // Allowed scans with different cell/probe calibration versions for the same cell/probe serial number.
            AllSerialNumbersAllVersions  // Allowed scans with any cell/probe serial number with any calibration version.
        };
        private string _selectedCalVerSelectTypeStr;
        /// <summary>
        /// The getter rebuilds the text from the current enum on every read, so the backing field
        /// only mirrors it. The setter assigns the enum only when the text exactly equals one of
        /// the three constants. Any other text is stored but leaves the enum unchanged, and the
        /// next get returns the text for that unchanged type.
        /// </summary>
        public string SelectedCalVerSelectTypeStr
        {
            get
            {
                switch(this.SelectedCalVersionSelectionType)
                {
                    case (CalibrationVersionSelectionType.OneSerialNumOneVersion):
                    {
                        _selectedCalVerSelectTypeStr = CAL_VERSION_ONE_SN_ONE_VERSION;
                        break;
                    }
                    case (CalibrationVersionSelectionType.OneSerialNumberAllVersions):
                    {
                        _selectedCalVerSelectTypeStr = CAL_VERSION_ONE_SN_ALL_VERSIONS;
                        break;
                    }
                    case (CalibrationVersionSelectionType.AllSerialNumbersAllVersions):
                    {
                        _selectedCalVerSelectTypeStr = CAL_VERSION_ALL_SN_ALL_VERSIONS;
                        break;
                    }

                }
                return _selectedCalVerSelectTypeStr;
            }
            set
            {
                _selectedCalVerSelectTypeStr = value;

                switch(_selectedCalVerSelectTypeStr)
                {
                    case (CAL_VERSION_ONE_SN_ONE_VERSION):
                    {
                        SelectedCalVersionSelectionType = CalibrationVersionSelectionType.OneSerialNumOneVersion;
                        break;
                    }
                    case (CAL_VERSION_ONE_SN_ALL_VERSIONS):
                    {
                        SelectedCalVersionSelectionType = CalibrationVersionSelectionType.OneSerialNumberAllVersions;
                        break;
                    }
                    case (CAL_VERSION_ALL_SN_ALL_VERSIONS):
                    {
                        SelectedCalVersionSelectionType = CalibrationVersionSelectionType.AllSerialNumbersAllVersions;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Builds a new collection on every read, listing the texts in the same order as the enum
        /// values 0, 1 and 2.
        /// </summary>
        public ObservableCollection<string> CalVersionAvailableList
        {
            get
            {
                ObservableCollection<string> calVersionList = new ObservableCollection<string>()
                {
                    CAL_VERSION_ONE_SN_ONE_VERSION,
                    CAL_VERSION_ONE_SN_ALL_VERSIONS,
                    CAL_VERSION_ALL_SN_ALL_VERSIONS
                };
                return calVersionList;
            }
        }
        public string Name { get; set; }

        #endregion Constants

        private ObservableCollection<CheckedListItem<MeasurementRegionContainer>> _measRegionCheckList;
        /// <summary>
        /// The setter hooks HandleMeasRegionCheckListChanges onto the new collection before
        /// notifying, so items added later get their PropertyChanged wired to HandleChildItem. The
        /// constructor sets it, and SetupMeasScanCheckList later clears and refills that same
        /// collection in place.
        /// </summary>
        public ObservableCollection<CheckedListItem<MeasurementRegionContainer>> MeasRegionCheckList
        {
            get { return _measRegionCheckList; }
            protected set 
            { 
                _measRegionCheckList = value;
                _measRegionCheckList.CollectionChanged += new NotifyCollectionChangedEventHandler(HandleMeasRegionCheckListChanges);
                RaisePropertyChanged("MeasRegionCheckList"); 
            }
        }
        /// <summary>
        /// Subscribes HandleChildItem on added items and unsubscribes it from removed items. Each
        /// changed item is cast to INotifyPropertyChanged, so an item type without that interface
        /// throws InvalidCastException here. Replace, Move and Reset (which Clear raises) leave
        /// subscriptions as they are.
        /// </summary>
        private void HandleMeasRegionCheckListChanges(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch(e.Action)
            {
                // special case
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (INotifyPropertyChanged item in e.NewItems)
                        {
                            if (item != null)
                                //Added item
                                item.PropertyChanged += new PropertyChangedEventHandler(HandleChildItem);
                        }
                    }
                    break;
    
                // special case
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (INotifyPropertyChanged item in e.OldItems)
                        {
                            //Removed item
                            item.PropertyChanged -= new PropertyChangedEventHandler(HandleChildItem);
                        }
                    }
                    break;
                    
                // special case
                case NotifyCollectionChangedAction.Replace:
                    break;
                    
                // no-ops
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                default:
                    return;
            }
        }
        /// <summary>
        /// Held by the derived editor. It is read and written by the setup methods here and mapped
        /// to display text by SelectedCalVerSelectTypeStr.
        /// </summary>
        abstract protected CalibrationVersionSelectionType SelectedCalVersionSelectionType { get; set; }
        abstract protected void HandleChildItem(object sender, PropertyChangedEventArgs e);

        /// <summary>
        /// Placeholder entries with an empty Path and "&lt;None&gt;" as their text, available to
        /// derived editors.
        /// </summary>
        protected readonly BaselineTableContainer NoBaselineContainer = new BaselineTableContainer()
        { Path = "", TableName = "<None>" };
        protected readonly StdRefTableContainer NoStdRefContainer = new StdRefTableContainer()
        { Path = "", Description = "<None>" };

        /// <summary>
        /// Slope-averaging times in seconds, shared by the temperature and field lists.
        /// GetTimeUnitString shows values under 60 in seconds and the rest in whole minutes, for
        /// example 240 as "4 min".
        /// </summary>
        protected ReadOnlyCollection<double> TEMP_OR_FIELD_SLOPE_AVE_LIST_SECONDS =
            new List<double>() { 0.5, 2, 5, 10, 15, 30, 60, 120, 240, 300, 600 }.AsReadOnly();

        /// <summary>
        /// Dilation averaging and output interval choices in seconds, from 0.5 s up to 3600 s,
        /// which is shown as "60 min".
        /// </summary>
        protected ReadOnlyCollection<double> DIL_AVE_OUTPUT_INTERVAL_LIST_SECONDS =
            new List<double>() { 0.5, 2, 5, 10, 15, 30, 60, 120, 300, 600, 1200, 1800, 2400, 3000, 3600 }.AsReadOnly();

        /// <summary>
        /// Sentinel for "no matching calibration version". GetCorrectCalibrationVersionContainer
        /// returns it when no version predates the scan, the SetSelected...CalVersion methods fall
        /// back to it, and SetupCalibrationVersionSelectionType compares results against it. Its
        /// FilePath is null, so FilePath comparisons treat two such results as equal.
        /// </summary>
        protected CalibrationVersionsContainer NullCalibrationVersion = new CalibrationVersionsContainer() 
            {FilePath = null, SerialNumber = null};

        /// <summary>
        /// Paths of sample cell properties whose sample length is zero.
        /// LoadListOfSampCellPropPathWithZeroLength fills it and ShouldMeasScanBeEnabled reads it,
        /// so it must be loaded before any enable test.
        /// </summary>
        private List<string> _listOfSampCellPropPathWithZeroLength;

        /// <summary>
        /// Setting MeasRegionCheckList through its setter wires the collection-change handler. The
        /// version lists must exist before SetupCellAndProbeCalibrationVersionsList runs, because
        /// that method calls Clear on them first.
        /// </summary>
        protected BaseForViewAndBaselineEditors()
        {
            MeasRegionCheckList = new ObservableCollection<CheckedListItem<MeasurementRegionContainer>>();

            // Temporarily initialize to empty lists. After MeasRegionCheckList is known when creating these object 
            // (usually when loading just before showing dialog), these will be initialized.
            ProbeCalVersionList = new ObservableCollection<CalibrationVersionsContainer>();
            CellCalVersionList = new ObservableCollection<CalibrationVersionsContainer>();
            SelectedCellCalibrationVersion = NullCalibrationVersion;
            SelectedProbeCalibrationVersion = NullCalibrationVersion;
        }

        /// <summary>
        /// Allows for different types of matching for multiple selected measurement scans.
        ///   1. Since differening cell and probes serial numbers are never allowed, need to check for that first and
        ///      show an error in the View that all scans must have same cell and probe serial number.
        ///   2. If same cell/probe serial numbers, check cell and probe calibrations versions.  If different cell or probe
        ///      versions, allow for multiple calibration version selections. User must still select correct cell and probe
        ///      calibrationb versions themselves when they become enabled.
        ///   3. If same versions (and same cell/probe serial numbers), select defaulted single versions.
        ///   4. If just one scan selected, make sure that CalibrationVersionSelectionType is set to OneSerialNumOneVersion.
        /// </summary>
        /// <param name="selectedMeasRegionPaths"></param>
        protected void SetupCalibrationVersionSelectionType(string[] selectedMeasRegionPaths)
        {
            var selectedMeasRegionList = selectedMeasRegionPaths.ToList();

            // If none selected, default to one version.
            if (!selectedMeasRegionList.Any())
            {
                SelectedCalVersionSelectionType = CalibrationVersionSelectionType.OneSerialNumOneVersion;
                return;
            }

            if (selectedMeasRegionList.Count == 1)
            {
                SelectedCalVersionSelectionType = CalibrationVersionSelectionType.OneSerialNumOneVersion;
                return;
            }

            // isCalVerSelectionSettingFinalized marks a second distinct cell or probe serial
            // number. isScanVerOrSnDiff marks a second distinct calibration version, compared by
            // FilePath. hasErrOrMiss marks a scan with no version older than its start.
            bool isCalVerSelectionSettingFinalized = false;
            bool isScanVerOrSnDiff = false;
            bool hasErrOrMiss = false;
            List<string> cellSN = new List<string>();
            List<string> probeSN = new List<string>();
            List<CalibrationVersionsContainer> cellCalVer = new List<CalibrationVersionsContainer>();
            List<CalibrationVersionsContainer> probeCalVer = new List<CalibrationVersionsContainer>();

            foreach (var measPath in selectedMeasRegionList)
            {
                // Exceptions raised in this loop are not caught in this method. One example is the
                // ArgumentException from GetCorrectCalibrationVersionContainer when a scan has an
                // empty calibration list.
                var measReg = _docCommunicator.GetMeasurementRegionProperties(measPath);
                var sampleCell = _docCommunicator.GetSampleCellProperties(measReg.SamplePropertiesId);

                // 1.  Fastest test, so first.
                if (!cellSN.Exists(x => x == sampleCell.CellSerialNumber))
                {
                    cellSN.Add(sampleCell.CellSerialNumber);

                    // If we found 2 different cell serial numbers, we don't allow this scenario.
                    if (cellSN.Count > 1)
                    {
                        isCalVerSelectionSettingFinalized = true;
                        break;   // break out of for loop
                    }
                }
                if (!probeSN.Exists(x => x == sampleCell.ProbeSerialNumber))
                {
                    probeSN.Add(sampleCell.ProbeSerialNumber);
                    
                    // If we found 2 different probe serial numbers, we don't allow this scenario.
                    if (probeSN.Count > 1)
                    {
                        isCalVerSelectionSettingFinalized = true;
                        break;   // break out of for loop
                    }
                }

                // 2.  Track if cell or probe calibration version is different.
                var theCorrectCellVersion = GetCellCalibrationVersionFromMeas(measReg);
                // Versions count as distinct by FilePath. Example: three scans whose correct cell
                // versions resolve to paths A, A and B give cellCalVer [A, B] and set
                // isScanVerOrSnDiff.
                if(theCorrectCellVersion != NullCalibrationVersion)
                {
                    if (!cellCalVer.Exists(x => x.FilePath == theCorrectCellVersion.FilePath))
                    {
                        cellCalVer.Add(theCorrectCellVersion);
                        if (cellCalVer.Count > 1)
                            isScanVerOrSnDiff = true;   // Keep going, at most we'll end up in OneSerialNumberAllVersions condition
                    }
                }
                else
                {
                    hasErrOrMiss = true;
                }

                var theCorrectProbeVersion = GetProbeCalibrationVersionFromMeas(measReg);
                if(theCorrectProbeVersion != NullCalibrationVersion)
                {
                    if (!probeCalVer.Exists(x => x.FilePath == theCorrectProbeVersion.FilePath))
                    {
                        probeCalVer.Add(theCorrectProbeVersion);
                        if (probeCalVer.Count > 1)
                            isScanVerOrSnDiff = true;   // Keep going, at most we'll end up in OneSerialNumberAllVersions condition
                    }
                }
                else
                {
                    hasErrOrMiss = true;
                }
            }

            // Check if any different cell or probe serial number.
            if (isCalVerSelectionSettingFinalized)
            {
                // Two cell or two probe serial numbers in the selection force the widest type,
                // because only that type lets SetupMeasScanCheckList show scans from different
                // serial numbers.
                SelectedCalVersionSelectionType = CalibrationVersionSelectionType.AllSerialNumbersAllVersions;
                return;
            }

            // Check if any different cell or probe calibration version.
            if (isScanVerOrSnDiff || hasErrOrMiss)
            {
                // A missing version adds the info message, but both cases end in
                // OneSerialNumberAllVersions, so the user picks versions from the lists that
                // SetupCellAndProbeCalibrationVersionsList enables. When all scans share serial
                // numbers and versions, neither branch runs and the method returns without
                // assigning, leaving the current type as it was.
                if (hasErrOrMiss)
                {
                    var msg = "Could not find correct cell or probe version. Setting all versions available.";
                    _msgBox.ShowInfo(msg);
                }
                SelectedCalVersionSelectionType = CalibrationVersionSelectionType.OneSerialNumberAllVersions;
                return;
            }
        }

        /// <summary>
        /// Rebuilds MeasRegionCheckList in place for the given scan type. It keeps only scans
        /// compatible with the first selected entry under the current
        /// SelectedCalVersionSelectionType, and checks items whose MeasurementRegionName equals a
        /// selected entry. Any exception is reported through _msgBox, leaving the list with
        /// whatever was added before the failure.
        /// </summary>
        protected void SetupMeasScanCheckList(MeasurementRegionContainer.RegionType regionType, string[] selectedMeasRegions)
        {
            var selectedMeasRegionList = selectedMeasRegions ==  null ? null : selectedMeasRegions.ToList();

            // Clear raises a Reset action, which HandleMeasRegionCheckListChanges ignores.
            MeasRegionCheckList.Clear();

            try
            {
                // Load a list of sample cell property regions with zero sample length, as well as other tests on Baseline selection step.
                LoadListOfSampCellPropPathWithZeroLength();

                // We need to know if a scan is running (paused) to verify if we wish to use it.
                string runningRegionName = ReturnRunningMeasRegionIfMeasIsActive();

                // The filter needs a selection to take its reference scan from, and
                // AllSerialNumbersAllVersions accepts every scan, so in either of those cases no
                // filtering is done.
                bool cellAndProbeVersionFilterIsOn = selectedMeasRegionList != null && selectedMeasRegionList.Count > 0 &&
                                                     SelectedCalVersionSelectionType != CalibrationVersionSelectionType.AllSerialNumbersAllVersions;

                string selectedCellSN = null;
                string selectedProbeSN =  null;
                CalibrationVersionsContainer selectedCellVersion =  null;
                CalibrationVersionsContainer selectedProbeVersion =  null;
                if (cellAndProbeVersionFilterIsOn)
                {
                    // The first selected scan is the reference: its serial numbers and correct
                    // versions decide which other scans pass the filter.
                    var firstSelMeasPath = selectedMeasRegionList.First();
                    var measReg = _docCommunicator.GetMeasurementRegionProperties(firstSelMeasPath);
                    var sampleCell = _docCommunicator.GetSampleCellProperties(measReg.SamplePropertiesId);
                    selectedCellSN = sampleCell.CellSerialNumber;
                    selectedProbeSN = sampleCell.ProbeSerialNumber;
                    selectedCellVersion = GetCellCalibrationVersionFromMeas(measReg);
                    selectedProbeVersion = GetProbeCalibrationVersionFromMeas(measReg);
                }

                var tmpCheckList = _docCommunicator.GetAllMeasurementRegions();
                foreach (var item in tmpCheckList)
                {
                    // Temperature and field scans accept scans of their own type and continuous scans.
                    if (regionType == MeasurementRegionContainer.RegionType.vsT || regionType == MeasurementRegionContainer.RegionType.vsH)
                    {
                        // Example: a vsT dialog keeps continuous scans and skips vsH scans. For
                        // any other regionType, no type filtering happens.
                        if (item.MeasRegionType != regionType && item.MeasRegionType != MeasurementRegionContainer.RegionType.continuous)
                            continue;
                    }

                    var sampleCell = _docCommunicator.GetSampleCellProperties(item.SamplePropertiesId);
                    if (cellAndProbeVersionFilterIsOn)
                    {
                        switch (SelectedCalVersionSelectionType)
                        {
                            case CalibrationVersionSelectionType.AllSerialNumbersAllVersions:
                                break;
                            case CalibrationVersionSelectionType.OneSerialNumOneVersion:
                                {
                                    // Versions are compared by the FilePath of the version each
                                    // scan resolves to at its start time. Two scans that both
                                    // resolve to NullCalibrationVersion have null paths and so
                                    // still match.
                                    if (sampleCell.CellSerialNumber != selectedCellSN || sampleCell.ProbeSerialNumber != selectedProbeSN 
                                        || GetCellCalibrationVersionFromMeas(item).FilePath != selectedCellVersion.FilePath
                                        || GetProbeCalibrationVersionFromMeas(item).FilePath != selectedProbeVersion.FilePath)
                                        continue;

                                    break;
                                }
                            case CalibrationVersionSelectionType.OneSerialNumberAllVersions:
                                {
                                    // Only the serial numbers must match here, so scans with other
                                    // calibration versions stay listed.
                                    if (sampleCell.CellSerialNumber != selectedCellSN || sampleCell.ProbeSerialNumber != selectedProbeSN)
                                        continue;

                                    break;
                                }
                        }
                    }

                    // Set running scan field here.
                    if (!String.IsNullOrEmpty(runningRegionName))
                    {
                        // Flags only the region whose name equals the running one. The empty
                        // string from ReturnRunningMeasRegionIfMeasIsActive flags none.
                        if (item.MeasurementRegionName == runningRegionName)
                            item.IsRunningMeas = true;
                    }

                    // Copies the serial numbers from the sample cell properties onto the region
                    // item that the list entry wraps.
                    item.CellSerialNumber = sampleCell.CellSerialNumber;
                    item.ProbeSerialNumber = sampleCell.ProbeSerialNumber;

                    // The inital call to SetupComboBoxes() resulted in the PropertyChanged event getting caused with the construction
                    // of the CheckedListItem, so let's not fire the event until all properties are set (example IsCheckItemEnabled property).
                    var checkBoxItem = new CheckedListItem<MeasurementRegionContainer>(item, false, true);

                    // MeasurementScan previous and selected (perhaps multiple) entries.
                    if (selectedMeasRegionList != null)
                    {
                        foreach (var region in selectedMeasRegionList)
                        {
                            // Matching is by exact MeasurementRegionName, and the loop stops at
                            // the first hit.
                            if (checkBoxItem.Item.MeasurementRegionName == region)
                            {
                                checkBoxItem.IsChecked = true;
                                break;
                            }
                        }
                    }

                    // Scans whose sample cell property has zero sample length stay listed but
                    // disabled, judged from the list loaded at the start of this method.
                    checkBoxItem.IsCheckItemEnabled = ShouldMeasScanBeEnabled(item.SamplePropertiesId);
                    MeasRegionCheckList.Add(checkBoxItem);
                }
                
            }
            catch (Exception ex)
            {
                _msgBox.ShowError("Error setting up Measurement Scan Checklist. \nException: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Picks from calVersionsList the version with the latest VersionDate strictly before the
        /// scan start. A null or empty list throws ArgumentException; if no version qualifies, the
        /// result is NullCalibrationVersion.
        /// </summary>
        CalibrationVersionsContainer GetCorrectCalibrationVersionContainer(ObservableCollection<CalibrationVersionsContainer> calVersionsList,
            MeasurementRegionContainer measReg)
        {
            if (calVersionsList == null || calVersionsList.Count < 1)
            {
                throw new ArgumentException("Error trying to obtain correct calibration version from null calibration list.");
            }

            // 1.  Get newest calibration version that is older than date of the measurement (scan).
            // 2.  If no matches, have the "No calibration available" version selected

            var zeroDateTime = new DateTime(1899, 12, 30, 0, 0, 0, 0, DateTimeKind.Utc);
            // StartTimestamp is read as seconds after this base date, so 86400 gives one day
            // later. DateTime comparison with VersionDate uses ticks only, whatever DateTimeKind
            // each value carries.
            var measDateTime = zeroDateTime.AddSeconds(measReg.StartTimestamp);

            // Find newest version that is older than measurement time.
            CalibrationVersionsContainer correctCalVersion = null;
            // Example: versions 30 days and 10 days before the scan and 5 days after it. The later
            // one fails the strict test; the 30-day one is taken first and then replaced by the
            // 10-day one, whose gap is smaller. The outcome does not depend on list order.
            foreach (var cal in calVersionsList)
            {
                if (cal.VersionDate < measDateTime)
                {
                    if (correctCalVersion == null)
                    {
                        correctCalVersion = cal;
                        continue;
                    }

                    var prevTimeDiff = measDateTime - correctCalVersion.VersionDate;
                    var currTimeDiff = measDateTime - cal.VersionDate;

                    // Smaller time difference is more correct, the more recent version.
                    if (currTimeDiff < prevTimeDiff)
                    {
                        correctCalVersion = cal;
                    }
                }
            }

            // No versions found to be older than meas time.
            if (correctCalVersion == null)
                correctCalVersion = NullCalibrationVersion;

            return correctCalVersion;
        }

        /// <summary>
        /// Asks the document for the cell calibration versions of this one scan and picks the one
        /// in force at its start. The ArgumentException propagates if the document returns none.
        /// </summary>
        CalibrationVersionsContainer GetCellCalibrationVersionFromMeas(MeasurementRegionContainer measReg)
        {
            var measRegPathList = new List<string>() { measReg.Path };
            var tmpCellVersionList = _docCommunicator.GetListOfCellCalibrations(measRegPathList);
            var correctCellCalVersion = GetCorrectCalibrationVersionContainer(tmpCellVersionList, measReg);
            return (correctCellCalVersion);
        }

        /// <summary>
        /// Same lookup as the cell version, using the probe calibration list for this scan.
        /// </summary>
        CalibrationVersionsContainer GetProbeCalibrationVersionFromMeas(MeasurementRegionContainer measReg)
        {
            var measRegPathList = new List<string>() { measReg.Path };
            var tmpProbeVersionList = _docCommunicator.GetListOfProbeCalibrations(measRegPathList);
            var correctProbeCalVersion = GetCorrectCalibrationVersionContainer(tmpProbeVersionList, measReg);
            return (correctProbeCalVersion);
        }

        #region TEMP_OR_FIELD_SLOPE_AVERAGE_TIME

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, including null and the same
        /// value.
        /// </summary>
        public TimeInfoDisplay SelectedTemperatureSlopeAvg
        {
            get { return _selectedTemperatureSlopeAvg; }
            set
            {
                _selectedTemperatureSlopeAvg = value;
                RaisePropertyChanged("SelectedTemperatureSlopeAvg");
            }
        }
        private TimeInfoDisplay _selectedTemperatureSlopeAvg;
        public ObservableCollection<TimeInfoDisplay> TemperatureSlopeAvgList
        {
            get { return _temperatureSlopeAvgList; }
            private set
            {
                _temperatureSlopeAvgList = value;
                RaisePropertyChanged("TemperatureSlopeAvgList");
            }
        }
        private ObservableCollection<TimeInfoDisplay> _temperatureSlopeAvgList;
        /// <summary>
        /// Builds the temperature averaging choices. Each label adds the estimated temperature
        /// change over that averaging time, based on the scan rates of checked, non-running vsT
        /// scans. Continuous scans add no rate, and with no rates the labels show the time only.
        /// </summary>
        void CreateNewTempSlopeAvgList()
        {
            var scanRateList = new List<double>();

            foreach (var item in this.MeasRegionCheckList)
            {
                if (item.IsChecked)
                {
                    if (item.Item.MeasRegionType == MeasurementRegionContainer.RegionType.vsT && !item.Item.IsRunningMeas)  // Only allow temperature selection
                    {
                        // Absolute rate per second, since timestamps are read as seconds. Example:
                        // 300 to 310 K over timestamps 0 to 600 gives 10 / 600 ≈ 0.0167.
                        var calcSlope = Math.Abs((item.Item.EndTemperature - item.Item.StartTemperature) / 
                            (item.Item.EndTimestamp - item.Item.StartTimestamp));
                        scanRateList.Add(calcSlope);
                    }
                }
            }

            double scanRate;
            double minScanRate;
            double maxScanRate;
            ResolutionStrType resolutionStrType;
            DetermineResolutionTypeAndScanRates(scanRateList, out scanRate, out minScanRate, out maxScanRate, out resolutionStrType);

            var tmpList = new ObservableCollection<TimeInfoDisplay>();

            foreach (var item in TEMP_OR_FIELD_SLOPE_AVE_LIST_SECONDS)
            {
                var averageSeconds = (double)item;
                var timeInfoStr = GetTimeUnitString(averageSeconds);
                // Example: a single rate of 0.0167 with 30 s gives "30 sec (~0.5 K resolution)".
                timeInfoStr += CreateResolutionString(resolutionStrType, averageSeconds, 
                    scanRate, minScanRate, maxScanRate, "K");

                var timeInfoDisplay = new TimeInfoDisplay(averageSeconds, timeInfoStr);
                tmpList.Add(timeInfoDisplay);
            }

            // Replaces the whole collection and raises PropertyChanged, so a previously selected
            // item is not part of the new list.
            TemperatureSlopeAvgList = tmpList;
        }

        public TimeInfoDisplay SelectedFieldSlopeAvg
        {
            get { return _selectedFieldSlopeAvg; }
            set
            {
                _selectedFieldSlopeAvg = value;
                RaisePropertyChanged("SelectedFieldSlopeAvg");
            }
        }
        private TimeInfoDisplay _selectedFieldSlopeAvg;
        public ObservableCollection<TimeInfoDisplay> FieldSlopeAvgList
        {
            get { return _fieldSlopeAvgList; }
            private set
            {
                _fieldSlopeAvgList = value;
                RaisePropertyChanged("FieldSlopeAvgList");
            }
        }
        private ObservableCollection<TimeInfoDisplay> _fieldSlopeAvgList;
        /// <summary>
        /// Same as the temperature builder, but uses checked, non-running vsH scans, field slopes
        /// and "Oe" labels.
        /// </summary>
        void CreateNewFieldSlopeAvgList()
        {
            var scanRateList = new List<double>();

            foreach (var item in this.MeasRegionCheckList)
            {
                if (item.IsChecked)
                {
                    if (item.Item.MeasRegionType == MeasurementRegionContainer.RegionType.vsH && !item.Item.IsRunningMeas)  // Only allow field selection
                    {
                        // Example: 0 to 1000 Oe over 500 s gives 2 Oe per second, so the 10 s
                        // choice reads "~20 Oe resolution".
                        var calcSlope = Math.Abs((item.Item.EndField - item.Item.StartField) / 
                            (item.Item.EndTimestamp - item.Item.StartTimestamp));
                        scanRateList.Add(calcSlope);
                    }
                }
            }

            double scanRate;
            double minScanRate;
            double maxScanRate;
            ResolutionStrType resolutionStrType;
            DetermineResolutionTypeAndScanRates(scanRateList, out scanRate, out minScanRate, out maxScanRate, out resolutionStrType);

            var tmpList = new ObservableCollection<TimeInfoDisplay>();

            foreach (var item in TEMP_OR_FIELD_SLOPE_AVE_LIST_SECONDS)
            {
                var averageSeconds = (double)item;
                var timeInfoStr = GetTimeUnitString(averageSeconds);
                timeInfoStr += CreateResolutionString(resolutionStrType, averageSeconds, 
                    scanRate, minScanRate, maxScanRate, "Oe");

                var timeInfoDisplay = new TimeInfoDisplay(averageSeconds, timeInfoStr);
                tmpList.Add(timeInfoDisplay);
            }

            FieldSlopeAvgList = tmpList;
        }
        #endregion TEMP_OR_FIELD_SLOPE_AVERAGE_TIME END

        #region DilationAvgAndOutputInterval
        /// <summary>
        /// Auto properties without change notification; SetupDilationAvgAndOutputIntervalList fills
        /// the list and sets the selection.
        /// </summary>
        public TimeInfoDisplay SelectedDilationAvgAndOutputInterval{ get; set; }
        public ObservableCollection<TimeInfoDisplay> DilationAvgAndOutputIntervalList { get; protected set; }
        #endregion DilationAvgAndOutputInterval END
    
        #region CellAndProbeCalibrationVersions
        /// <summary>
        /// Set false when nothing is checked or under the one-version type, and true when the user
        /// must choose versions.
        /// </summary>
        public bool CellAndProbeCalVersionListsEnabled
        {
            get { return _cellAndProbeCalVersionListsEnabled; }
            set
            {
                _cellAndProbeCalVersionListsEnabled = value;
                RaisePropertyChanged("CellAndProbeCalVersionListsEnabled");
            }
        }
        private bool _cellAndProbeCalVersionListsEnabled;
        public CalibrationVersionsContainer SelectedCellCalibrationVersion
        {
            get { return _selectedCellCalibrationVersion; }
            set 
            { 
                _selectedCellCalibrationVersion = value;
                RaisePropertyChanged("SelectedCellCalibrationVersion");
            }
        }
        private CalibrationVersionsContainer _selectedCellCalibrationVersion;

        /// <summary>
        /// SetupCellAndProbeCalibrationVersionsList replaces this list whole.
        /// SetSelectedCellCalVersion searches the current list, so the list must be assigned before
        /// the selection.
        /// </summary>
        public ObservableCollection<CalibrationVersionsContainer> CellCalVersionList
        {
            get { return _cellCalVersionList; }
            set 
            { 
                _cellCalVersionList = value;
                RaisePropertyChanged("CellCalVersionList");
            }
        }
        private ObservableCollection<CalibrationVersionsContainer>  _cellCalVersionList;

        public CalibrationVersionsContainer  SelectedProbeCalibrationVersion
        {
            get { return _selectedProbeCalibrationVersion; }
            set 
            { 
                _selectedProbeCalibrationVersion = value;
                RaisePropertyChanged("SelectedProbeCalibrationVersion");
            }
        }
        private CalibrationVersionsContainer  _selectedProbeCalibrationVersion;

        public ObservableCollection<CalibrationVersionsContainer> ProbeCalVersionList
        {
            get { return _probeCalVersionList; }
            set 
            { 
                _probeCalVersionList = value;
                RaisePropertyChanged("ProbeCalVersionList");
            }
        }
        private ObservableCollection<CalibrationVersionsContainer>  _probeCalVersionList;

        #endregion CellAndProbeCalibrationVersions END

        #region UTILITIES

        /// <summary>
        /// Values under 60 keep the raw number with "sec" (0.5 gives "0.5 sec"). Values of 60 and
        /// above are divided by 60 and rounded by Convert.ToInt32 (600 gives "10 min"). ToString
        /// uses the current culture.
        /// </summary>
        protected static string GetTimeUnitString(double time)
        {
            var timeString = "";
            if (time < 60)
            {
                timeString = time.ToString() + " sec";
            }
            else
            {
                timeString = Convert.ToInt32(time / 60).ToString() + " min";
            }
            return timeString;
        }

        // Used by TempSlopeAvg and FieldSlopeAvg to create 'Time per point' string with resolution.
        public enum ResolutionStrType
        {
            /// <summary>
            /// None means no rates, Single one rate, MulitpleAverage rates close enough to average,
            /// and MultipleMinMax widely spread rates; DetermineResolutionTypeAndScanRates chooses
            /// among them.
            /// </summary>
            None = 0, Single,
            MulitpleAverage,
            MultipleMinMax
        }

        /// <summary>
        /// Returns the text appended to a time label. Resolution is averaging time times scan rate,
        /// formatted to two significant digits. Example: MultipleMinMax with time 10 and rates 1
        /// and 2 gives " (~10 to 20 K resolution)"; None gives an empty string.
        /// </summary>
        protected static string CreateResolutionString(ResolutionStrType resolutionStrType, double time, double scanRate, double minScanRate, double maxScanRate, string units)
        {
            var resolutionStr = "";
            switch (resolutionStrType)
            {
                case ResolutionStrType.None:
                    {
                        resolutionStr = "";
                        break;
                    }
                case ResolutionStrType.Single:
                case ResolutionStrType.MulitpleAverage:     // Could use Average or Single here, offering the Average is less liable to cause confusion.
                    {
                        // Since we have an average, we don't need a min/max range (any value in the list will do.)
                        var resolution = time * scanRate;
                        resolutionStr = " (~" + resolution.ToString("G2") + " " + units + " resolution)";
                        break;
                    }
                case ResolutionStrType.MultipleMinMax:
                    {
                        var minResolution = time * minScanRate;
                        var maxResolution = time * maxScanRate;
                        resolutionStr = " (~" + minResolution.ToString("G2") + " to " + maxResolution.ToString("G2") + " " + units + " resolution)";
                        break;
                    }
            }
            return resolutionStr;
        }

        /// <summary>
        /// With no rates, the type is None and all outputs are 0. With one rate, the type is Single
        /// with that rate. With several, the type is MulitpleAverage using the mean when max minus
        /// min is below half the min, otherwise MultipleMinMax. Example: 1.0 and 1.2 differ by 0.2
        /// &lt; 0.5, giving mean 1.1; 1 and 2 differ by 1 ≥ 0.5, giving range 1 to 2.
        /// </summary>
        protected static void DetermineResolutionTypeAndScanRates(List<double> scanRateList, out double scanRate, out double minScanRate,
            out double maxScanRate, out ResolutionStrType resolutionStrType)
        {
            // Initialize
            scanRate = 0;
            minScanRate = 0;
            maxScanRate = 0;

            switch (scanRateList.Count)
            {
                case 0:
                    resolutionStrType = ResolutionStrType.None;
                    return;
                            
                case 1:
                    resolutionStrType = ResolutionStrType.Single;
                    scanRate = scanRateList[0];
                    return;

                default:
                    // Small spread between min and max?
                    if(scanRateList.Max() - scanRateList.Min() < 0.5*(scanRateList.Min()))
                    {
                        resolutionStrType = ResolutionStrType.MulitpleAverage;
                        scanRate = scanRateList.Average();
                        return;
                    }

                    resolutionStrType = ResolutionStrType.MultipleMinMax;
                    minScanRate = scanRateList.Min();
                    maxScanRate = scanRateList.Max();
                    return;
            }
        }

        /// <summary>
        /// Builds the interval choices from DIL_AVE_OUTPUT_INTERVAL_LIST_SECONDS and selects the
        /// one nearest the given value. Example: 100 s is 40 from 60 and 20 from 120, so "2 min" is
        /// chosen.
        /// </summary>
        protected void SetupDilationAvgAndOutputIntervalList(double dilationAveAndOutputInterval)
        {
            var tmpList = new ObservableCollection<TimeInfoDisplay>();

            foreach (var item in DIL_AVE_OUTPUT_INTERVAL_LIST_SECONDS)
            {
                var averageSeconds = (double)item;

                var timeInfoStr = GetTimeUnitString(averageSeconds);
                var timeInfoDisplay = new TimeInfoDisplay(averageSeconds, timeInfoStr);
                tmpList.Add(timeInfoDisplay);
            }
            DilationAvgAndOutputIntervalList = tmpList;

            // Initialize to nothing so if the same index is found still fires events.
            SelectedDilationAvgAndOutputInterval = null;

            // Compare double values to find closest double value.  If tie, default to first indexed item.
            SelectedDilationAvgAndOutputInterval = DilationAvgAndOutputIntervalList.Aggregate((x, y) =>
                Math.Abs(x.Seconds - dilationAveAndOutputInterval) < Math.Abs(y.Seconds - dilationAveAndOutputInterval) ? x : y);
        }

        /// <summary>
        /// Fills the cell and probe version lists from the checked scans according to
        /// SelectedCalVersionSelectionType, then selects a version in each. With nothing checked,
        /// both lists stay empty, are disabled and are set to NullCalibrationVersion. The cached
        /// paths are used only when several scans are checked under the two multi-version types.
        /// </summary>
        protected void SetupCellAndProbeCalibrationVersionsList(string cellCalVersionPath, string probeCalVersionPath )
        {
            CellCalVersionList.Clear();
            ProbeCalVersionList.Clear();

            var measRegPathList = GetSelectedScansFromMeasRegionCheckList();

            if (measRegPathList == null || measRegPathList.Count == 0)
            {
                // Uncheck items
                CellAndProbeCalVersionListsEnabled = false;
                SelectedCellCalibrationVersion = NullCalibrationVersion;
                SelectedProbeCalibrationVersion = NullCalibrationVersion;
                return;
               
            }

            switch (SelectedCalVersionSelectionType)
            {
                case CalibrationVersionSelectionType.OneSerialNumOneVersion:
                {
                    // Only the first checked scan supplies the lists, because under this type the
                    // checklist offers only scans matching the first selected one. The lists stay
                    // disabled and show the version in force at that scan's start.
                    var tmpMeasRegList = new List<string>() {measRegPathList.First()};
                    CellCalVersionList = _docCommunicator.GetListOfCellCalibrations(tmpMeasRegList);
                    ProbeCalVersionList = _docCommunicator.GetListOfProbeCalibrations(tmpMeasRegList);

                    var measReg = _docCommunicator.GetMeasurementRegionProperties(measRegPathList.First());
                    var correctCellVersion = GetCellCalibrationVersionFromMeas(measReg);
                    SetSelectedCellCalVersion(correctCellVersion.FilePath);
                    
                    var correctProbeVersion = GetProbeCalibrationVersionFromMeas(measReg);
                    SetSelectedProbeCalVersion(correctProbeVersion.FilePath);

                    CellAndProbeCalVersionListsEnabled = false;
                    break;
                }
                case CalibrationVersionSelectionType.OneSerialNumberAllVersions:
                    // Lists come from all checked scans. A single checked scan preselects its own
                    // correct version; several fall back to the cached paths, and a path not found
                    // selects NullCalibrationVersion.
                    CellCalVersionList = _docCommunicator.GetListOfCellCalibrations(measRegPathList);
                    ProbeCalVersionList = _docCommunicator.GetListOfProbeCalibrations(measRegPathList);

                    // Set defaults
                    if (measRegPathList.Count == 1)
                    {
                        var measReg = _docCommunicator.GetMeasurementRegionProperties(measRegPathList.First());
                        var correctCellVersion = GetCellCalibrationVersionFromMeas(measReg);
                        SetSelectedCellCalVersion(correctCellVersion.FilePath);

                        var correctProbeVersion = GetProbeCalibrationVersionFromMeas(measReg);
                        SetSelectedProbeCalVersion(correctProbeVersion.FilePath);
                    }
                    else
                    {
                        // Note:  Don't have correct cell or probe version since more than one scan selected, so just pass paths from Cache.
                        SetSelectedCellCalVersion(cellCalVersionPath);
                        SetSelectedProbeCalVersion(probeCalVersionPath);
                    }

                    CellAndProbeCalVersionListsEnabled = true;
                    break;
                case CalibrationVersionSelectionType.AllSerialNumbersAllVersions:
                    // The document is queried with null instead of the checked paths; defaults are
                    // then chosen the same way as for OneSerialNumberAllVersions.
                    CellCalVersionList = _docCommunicator.GetListOfCellCalibrations(null);
                    ProbeCalVersionList = _docCommunicator.GetListOfProbeCalibrations(null);

                    // Set defaults
                    if (measRegPathList.Count == 1)
                    {
                        var measReg = _docCommunicator.GetMeasurementRegionProperties(measRegPathList.First());
                        var correctCellVersion = GetCellCalibrationVersionFromMeas(measReg);
                        SetSelectedCellCalVersion(correctCellVersion.FilePath);

                        var correctProbeVersion = GetProbeCalibrationVersionFromMeas(measReg);
                        SetSelectedProbeCalVersion(correctProbeVersion.FilePath);
                    }
                    else
                    {
                        // Note:  Don't have correct cell or probe version since more than one scan selected, so just pass paths from Cache.
                        SetSelectedCellCalVersion(cellCalVersionPath);
                        SetSelectedProbeCalVersion(probeCalVersionPath);
                    }
                    CellAndProbeCalVersionListsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Resets to NullCalibrationVersion first, so a path absent from CellCalVersionList leaves
        /// the sentinel selected. Otherwise the first item with an equal FilePath is selected. Each
        /// assignment raises PropertyChanged.
        /// </summary>
        private void SetSelectedCellCalVersion(string calVersionFilePath)
        {
            SelectedCellCalibrationVersion = NullCalibrationVersion;
            foreach (var item in CellCalVersionList)
            {
                if (calVersionFilePath == item.FilePath)
                {
                    SelectedCellCalibrationVersion = item;
                    break;
                }
            }

        }
        
        /// <summary>
        /// Same lookup as SetSelectedCellCalVersion, done against ProbeCalVersionList.
        /// </summary>
        private void SetSelectedProbeCalVersion(string calVersionFilePath)
        {
            SelectedProbeCalibrationVersion = NullCalibrationVersion;
            foreach (var item in ProbeCalVersionList)
            {
                if (calVersionFilePath == item.FilePath)
                {
                    SelectedProbeCalibrationVersion = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the paths of checked items in checklist order, and an empty list rather than
        /// null when nothing is checked.
        /// </summary>
        protected List<string> GetSelectedScansFromMeasRegionCheckList()
        {
            var list = new List<string>();

            if (MeasRegionCheckList.Count == 0)
                return list;

            foreach (var item in MeasRegionCheckList)
            {
                if (item.IsChecked)
                {
                    list.Add(item.Item.Path);
                }
            }
            return list;
        }
        /// <summary>
        /// Rebuilds the temperature choices from the current checklist, then selects the one
        /// nearest tempslopeAvg seconds. Example: 20 picks 15 (5 away) over 30 (10 away).
        /// </summary>
        protected void SetupTempSlopeAveragingList(double tempslopeAvg)
        {
            CreateNewTempSlopeAvgList();

            // Initialize to nothing so if the same index is found still fires events.
            SelectedTemperatureSlopeAvg = null;

            // Find closest index and compare double values to find closest.  If tie, default to first indexed item.
            SelectedTemperatureSlopeAvg = TemperatureSlopeAvgList.Aggregate((x, y) =>
                Math.Abs(x.Seconds - tempslopeAvg) < Math.Abs(y.Seconds - tempslopeAvg) ? x : y);
        }

        /// <summary>
        /// Rebuilds the field choices from the current checklist, then selects the one nearest
        /// fieldSlopeAvg seconds. Example: 100 picks 120 (20 away) over 60 (40 away).
        /// </summary>
        protected void SetupFieldSlopeAveragingList(double fieldSlopeAvg)
        {
            CreateNewFieldSlopeAvgList();

            // Initialize to nothing so if the same index is found still fires events.
            SelectedFieldSlopeAvg = null;

            // Find closest index and compare double values to find closest.  If tie, default to first indexed item.
            SelectedFieldSlopeAvg = FieldSlopeAvgList.Aggregate((x, y) =>
                Math.Abs(x.Seconds - fieldSlopeAvg) < Math.Abs(y.Seconds - fieldSlopeAvg) ? x : y);
        }

        /// <summary>
        /// Gives the same result as GetSelectedScansFromMeasRegionCheckList: paths of checked items
        /// in list order, empty when none are checked.
        /// </summary>
        protected List<string> GetSelectedMeasRegionPathList()
        {
            var list = new List<string>();

            foreach (var item in MeasRegionCheckList)
            {
                if (item.IsChecked)
                {
                    list.Add(item.Item.Path);
                }
            }
            return list;
        }

        /// <summary>
        /// A sample cell property can have "0 mm" sample length, and can occur in multiple measurment scan regions,
        ///   so for Baseline and ViewEvaluator to disable measurement scans with this condition,  create a reference list
        ///   here.
        /// </summary>
        protected void LoadListOfSampCellPropPathWithZeroLength()
        {
            // Queries every sample cell property once so that ShouldMeasScanBeEnabled can test
            // many scans against a cached list. It must run again for later document changes to
            // show.
            var list = new List<string>();

            var allSampleCellPropPaths = _docCommunicator.GetListOfSampleCellProperties();
            foreach (var path in allSampleCellPropPaths)
            {
                if (IsSampleCellPropLengthZero(path))
                {
                    list.Add(path);
                }
            }

            _listOfSampCellPropPathWithZeroLength = list;
        }

        protected bool IsSampleCellPropLengthZero(string path)
        {
            var sampleCellPropReg = _docCommunicator.GetSampleCellProperties(path);
            // Exact comparison with zero, so any nonzero length, however small, counts as usable.
            if (sampleCellPropReg.SampleLength_mm == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves a scan path to its sample cell property and applies the same zero-length test,
        /// querying the document directly rather than the cached list.
        /// </summary>
        protected bool IsMeasScanSampCellPropLengthZero(string path)
        {
            var measReg = _docCommunicator.GetMeasurementRegionProperties(path);
            return (IsSampleCellPropLengthZero(measReg.SamplePropertiesId));
        }

        /// <summary>
        /// Determine if a MeatScan will be allowed in Baseline or ViewEvaluator selection.   A scan will not
        ///   be allowed if the SampleCellProperty has a sample length of "0 mm."
        /// </summary>
        /// <param name="sampleCellPropPath"></param>
        /// <returns></returns>
        protected bool ShouldMeasScanBeEnabled(string sampleCellPropPath)
        {
            // Linear search of the cached list. It throws NullReferenceException if
            // LoadListOfSampCellPropPathWithZeroLength has not run yet.
            foreach (var sampPath in _listOfSampCellPropPathWithZeroLength)
            {
                if (sampPath == sampleCellPropPath)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For ViewEvaluator and Baseline checklists, empty-string, "", means indicates measurement is not active,
        ///   and a valid string is the running measurement scan name.
        /// </summary>
        /// <returns>Name of region where measurment is running.</returns>
        protected string ReturnRunningMeasRegionIfMeasIsActive()
        {
            string activeRunningRegion = "";
            var status = _docCommunicator.GetMeasurementStatus();
            // A null status counts as no active measurement and returns the empty string.
            if (status == null)
                return activeRunningRegion;

            // The status text is upper-cased and searched for substrings. Any status containing
            // IDLE, PENDING or COMPLETE (such as "Completed") counts as not running, and any other
            // text, such as a paused state, counts as running.
            var isRunningScan = !(status.CaptureStatus.ToUpper().Contains("IDLE") || status.CaptureStatus.ToUpper().Contains("PENDING") ||
                status.CaptureStatus.ToUpper().Contains("COMPLETE"));

            if (isRunningScan)
            {
                activeRunningRegion = status.Region;
            }

            return activeRunningRegion;
        }
        #endregion UTILITIES END
    }
}
