/*
 * Simulates the remote dilatometer server behind IRemoteServerInterface entirely in memory, so the
 * GUI can run with no instrument attached. The constructor seeds lists of sample/cell properties,
 * measurement regions, views, baseline tables, reference tables and calibrations. Every public
 * method logs its call to the console and answers with a JSON string built from those lists.
 * Several methods read or change the same shared state: _runningMeasurement, _runViewList, the
 * baseline lists and the chamber fields. Static call counters (measStatCount,
 * baselineTableCallCount, numTries) make some results change after a fixed number of polls, which
 * simulates a measurement finishing, a baseline table being generated and a cell-constant
 * calculation completing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using DilGui.Model;
using DilGui.Model.DataContainers;
using Newtonsoft.Json;
using RemoteServerInterface;

namespace DilGui
{
    /// <summary>
    /// Answers each interface call from in-memory lists rather than a server. Paths stored in one
    /// list are used as keys into others: region SamplePropertiesId values match sample Path
    /// values, and view StdRefDataTable and ComparisonRefTable values match reference table Path
    /// values. Editing one of these strings without the other breaks the lookups that depend on it.
    /// </summary>
    class FakeRemoteServiceInterface : IRemoteServerInterface
    {
        /// <summary>
        /// Sample and cell property sets, looked up by Path. Their CellSerialNumber and
        /// ProbeSerialNumber values link regions to calibration versions in
        /// GetListOfCellCalibrations and GetListOfProbeCalibrations.
        /// </summary>
        private List<SampleCellPropContainer> _sampleAndCellContainerList;
        /// <summary>
        /// Returned by GetCurrentProjectPath. CloseProject clears it to an empty string, and
        /// CreateNewProject and OpenProject overwrite it with the caller's folder.
        /// </summary>
        private String _currentProjPath = @"C:\Dalberel\Data\Projects\My First Project";
        /// <summary>
        /// Path of the selected sample set. It starts at the second seeded sample, is set to "" by
        /// CreateNewProject, and follows the last container saved through SetSampleCellProperties.
        /// </summary>
        private String _currentSampleCellContainerPath;
        /// <summary>
        /// Measurement regions, keyed by Path. GetMeasurementStatus appends one more region, and
        /// SetMeasurementRegionProperties adds or replaces regions.
        /// </summary>
        private List<MeasurementRegionContainer> _measurementRegionContainerList;
        /// <summary>
        /// The single measurement status reported by GetMeasurementStatus. The Start* methods
        /// replace it, and AbortMeasurement sets its CaptureStatus to "Idle".
        /// </summary>
        private MeasurementStatusContainer _runningMeasurement;
        /// <summary>
        /// View definitions of several derived types, all stored as BaseViewContainer and
        /// serialized through ViewRecordJsonConverter.
        /// </summary>
        private List<BaseViewContainer> _viewContainerList;
        /// <summary>
        /// Entries reported by GetRunningViews. RunView appends to it and AbortView removes the
        /// first entry whose ViewPath matches.
        /// </summary>
        private List<DilGui.Model.ViewStatus> _runViewList;
        /// <summary>
        /// Finished baseline tables. GetListOfBaselineTables returns their paths and adds one more
        /// table on its eleventh call.
        /// </summary>
        private List<BaselineTableContainer> _baselineTableContainerList;
        /// <summary>
        /// Names of baseline tables still being generated. GenerateBaselineTable adds names, and
        /// GetListOfBaselineTables removes some of them on fixed call counts.
        /// </summary>
        private List<string> _generatingBaselineTableList;
        /// <summary>
        /// Reference tables, keyed by file-name-like Path values that views and baseline tables
        /// refer to.
        /// </summary>
        private List<StdRefTableContainer> _stdRefTableContainerList;
        /// <summary>
        /// Cell calibration version records returned by GetListOfCellCalibrations, either all of
        /// them or filtered by serial number.
        /// </summary>
        private List<CalibrationVersionsContainer> _cellCalVersionContainerList;
        /// <summary>
        /// Probe calibration version records, filtered in the same way by
        /// GetListOfProbeCalibrations.
        /// </summary>
        private List<CalibrationVersionsContainer> _probeCalVersionContainerList;
        /// <summary>
        /// Full cell calibrations returned by GetCellCalibration; GetListOfCells reads their serial
        /// numbers.
        /// </summary>
        private List<CellCalibrationContainer> _cellCalibrationContainerList;
        /// <summary>
        /// Full probe calibrations returned by GetProbeCalibration; GetListOfProbes reads their
        /// serial numbers.
        /// </summary>
        private List<ProbeCalibrationContainer> _probeCalibrationContainerList;

        /// <summary>
        /// Simulated base temperature in kelvin. It starts at 200 and GoToRoomTemperature ramps it
        /// toward 300. GetLastStatusRecord and RunCellAndProbeTest report values derived from it.
        /// </summary>
        private double _currentTemperature;
        /// <summary>
        /// Either "open" or "closed". OpenChamber and CloseChamber set it, and GetChamberStatus and
        /// GetLastStatusRecord report it.
        /// </summary>
        private string _chamberStatus;
        /// <summary>
        /// The "Temperature" value GetChamberStatus reports. It starts as "notRoomTemp" and
        /// GoToRoomTemperature sets it to "atRoomTemp".
        /// </summary>
        private string _tempStatusForGetChamberStatusMethod;

        /// <summary>
        /// Counts GetMeasurementStatus calls. It is static, so every instance in the process shares
        /// it and it is never reset. When it equals 10, which is the eleventh call, the running
        /// measurement finishes.
        /// </summary>
        static private int measStatCount = 0;
        /// <summary>
        /// Counts GetListOfBaselineTables calls across all instances and is never reset. Values 10
        /// and 15 trigger the one-time list changes in that method.
        /// </summary>
        static private int baselineTableCallCount = 0;

        /// <summary>
        /// Counts "running" answers from GetCalcCellConstResults. It returns to 0 after each
        /// "complete" answer, so the cycle repeats every eleven calls.
        /// </summary>
        static private int numTries = 0;

        // Allows us to shamelessly throw stuff to the stdout, even when we're using WPF
        [DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int AllocConsole();

        /// <summary>
        /// Seeds every in-memory list before any interface method can be called, then sets the
        /// chamber state. The Setup methods only read literal strings, not each other's objects, so
        /// they can run in any order.
        /// </summary>
        public FakeRemoteServiceInterface()
        {
            // Allows us to shamelessly throw stuff to the stdout, even when we're using WPF
            // Mono has no AllocConsole; its console is already there.
            if (Type.GetType("Mono.Runtime") == null) AllocConsole();
            Console.WriteLine("Starting Fake Remote Interface");

            // The sample/cell properties container
            SetupSampleAndCellsList();


            // Measurement Regions container
            SetupMeasurementRegionsList();

            // Views
            SetupViewsList();

            // Baseline Tables
            SetupBaselineTablesList();

            // Standard reference tables
            SetupStdRefTablesList();

            // Cell Calibrations
            SetupCellCalibrationsList();

            // Probe Calibrations
            SetupProbeCalibrationsList();

            // Starting state: the chamber is closed and the temperature is 200 K, not room
            // temperature. From this state GoToRoomTemperature steps up by 20 K five times.
            _currentTemperature = 200;
            _tempStatusForGetChamberStatusMethod = "notRoomTemp";
            _chamberStatus = "closed";
        }

        /// <summary>
        /// Seeds two sample/cell property sets. Both use probe P102; the first uses cell C123 and
        /// the second uses cell C124. Regions point at these sets by Path, and that link resolves
        /// region paths to calibration serial numbers.
        /// </summary>
        private void SetupSampleAndCellsList()
        {
            _sampleAndCellContainerList = new List<SampleCellPropContainer>();
            // The Path value is the key that regions' SamplePropertiesId must match exactly,
            // including letter case, because every lookup uses ordinal string equality.
            var container = new SampleCellPropContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\samplecellproperties\Fake Sample and Cell Prop 1",
                SampleName = "Fake Sample and Cell Prop 1",
                SampleComment = "Comments for sample and cell prop 1.",
                SampleLength_mm = 1.2345,
                SampleSlot = "L",
                EffectiveTimestamp = 3666542200.18682,
                CellSerialNumber = "C123",
                ProbeSerialNumber = "P102"
            };

            var container2 = new SampleCellPropContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\samplecellproperties\Fake Sample and Cell Prop 2",
                SampleName = "Fake Sample and Cell Prop 2",
                SampleComment = "Comments for sample and cell prop 2. What does it look like if we make this comment longer and longer and longer and longer and longer...",
                SampleLength_mm = 5.4321,
                SampleSlot = "R",
                EffectiveTimestamp = 3667742123.18682,
                CellSerialNumber = "C124",
                ProbeSerialNumber = "P102"
            };
            
            // List order is the order in which GetListOfSampleCellProperties returns the paths.
            _sampleAndCellContainerList.Add(container);
            _sampleAndCellContainerList.Add(container2);

            // Makes the second set the current one at startup, so GetCurrentSampleCellPath returns
            // a real path before anything has been saved.
            _currentSampleCellContainerPath = container2.Path;
        }

        /// <summary>
        /// Seeds four measurement regions with timestamps in seconds, each offset from the one
        /// before. The first two use sample set 1 and the last two use sample set 2. It also
        /// creates the initial running measurement status.
        /// </summary>
        private void SetupMeasurementRegionsList()
        {
            // Day, hour and minute lengths in seconds, used only to build the offsets below.
            int dayTimeStamp = 86400;
            int hourTimeStamp = 3600;
            int minuteTimeStamp = 60;
            double startTime0 = 3670785676;

            // 14.905 h × 3600 gives 53658 s, so the first scan runs 53658 seconds after
            // startTime0.
            double endTime0 = startTime0 + 14.905 * hourTimeStamp;

            // Each start follows the previous one. Here the offset is 86400 + 3600 + 60 = 90060 s,
            // a day, an hour and a minute after startTime0.
            double startTime1 = startTime0 + dayTimeStamp + hourTimeStamp + minuteTimeStamp;

            double endTime1 = startTime1 + 11.25 * hourTimeStamp;

            // 86400 + 3600 + 6 × 60 = 90360 s after startTime1. The scan then lasts 10.5 h, which
            // is 37800 s.
            double startTime2 = startTime1 + dayTimeStamp + hourTimeStamp + 6 * minuteTimeStamp;

            double endTime2 = startTime2 + 10.5 * hourTimeStamp;

            // 2 × 86400 − 3 × 3600 − 20 × 60 = 160800 s after startTime2. The scan then lasts 23.3
            // h, which is 83880 s.
            double startTime3 = startTime2 + 2 * dayTimeStamp  - 3 * hourTimeStamp - 20 * minuteTimeStamp;

            double endTime3 = startTime3 + 23.3 * hourTimeStamp;

            // The four regions differ in RegionType (vsT, vsH, continuous), in their field and
            // temperature ranges, and in which sample set they reference.
            _measurementRegionContainerList = new List<MeasurementRegionContainer>();

            // SamplePropertiesId must equal a sample Path exactly. GetListOfCellCalibrations
            // follows it from this region to cell C123 and probe P102.
            var container1 = new MeasurementRegionContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\regions\Temperature Scan 1",
                MeasurementRegionName = "Temperature Scan 1",
                Comments = "Temperature Scan 1 comments",
                SamplePropertiesId = @"C:\dalberel\Data\Projects\My First Project\samplecellproperties\Fake Sample and Cell Prop 1",
                MeasRegionType = MeasurementRegionContainer.RegionType.vsT,
                StartTimestamp = startTime0,
                EndTimestamp = endTime0,
                StartField = 0.3412334,
                EndField = 0.31415928,
                StartTemperature = 1.93452,
                EndTemperature = 300.234235
            };

            var container2 = new MeasurementRegionContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\regions\Field Scan 1",
                MeasurementRegionName = "Field Scan 1",
                Comments = "Field Scan 1 comments",
                SamplePropertiesId = @"C:\dalberel\Data\Projects\My First Project\samplecellproperties\Fake Sample and Cell Prop 1",
                MeasRegionType = MeasurementRegionContainer.RegionType.vsH,
                StartTimestamp = startTime1,
                EndTimestamp = endTime1,
                StartField = -90000,
                EndField = 90000,
                StartTemperature = 230,
                EndTemperature = 230
            };

            var container3 = new MeasurementRegionContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\regions\Temperature Scan 2",
                MeasurementRegionName = "Temperature Scan 2",
                SamplePropertiesId = @"C:\dalberel\Data\Projects\My First Project\samplecellproperties\Fake Sample and Cell Prop 2",
                MeasRegionType = MeasurementRegionContainer.RegionType.vsT,
                StartTimestamp = startTime2,
                EndTimestamp = endTime2,
                StartField = 0.34,
                EndField = 0.34,
                StartTemperature = 1.9,
                EndTemperature = 300
            };

            var container4 = new MeasurementRegionContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\regions\Continuous Measurement 1",
                MeasurementRegionName = "Continuous Measurement 1",
                Comments = "Continuous Measurement 1 comments",
                SamplePropertiesId = @"C:\dalberel\Data\Projects\My First Project\samplecellproperties\Fake Sample and Cell Prop 2",
                MeasRegionType = MeasurementRegionContainer.RegionType.continuous,
                StartTimestamp = startTime3,
                EndTimestamp = endTime3,
                StartField = 0,
                EndField = 100,
                StartTemperature = 20,
                EndTemperature = 40
            };

            // Insertion order sets the order of the paths returned by GetListOfMeasurementRegions.
            _measurementRegionContainerList.Add(container1);
            _measurementRegionContainerList.Add(container2);
            _measurementRegionContainerList.Add(container3);
            _measurementRegionContainerList.Add(container4);

            // just for beginning of GUI display, will be updated dynamically later.
            BaseMeasScanContainer runningMeasScanContainer = new BaseMeasScanContainer
            {
                Name = "Temperature Scan 3",
                Comment = "Comments for Temp Scan 3",
                SettleTime = 123,
                StreamOnStart = false,
                Mode = AcquisitionMode.Standard
            };
            // The initial status is "Running". StartScanT, StartScanH and StartContinuousScan
            // therefore refuse to start until AbortMeasurement is called or the eleventh
            // GetMeasurementStatus call sets it to "Idle".
            MeasurementStatusContainer status = new MeasurementStatusContainer
            {
                Name = "Temperature Scan 3",
                Comment = "Comments for Temp Scan 3",
                MeasureType = "Temperature Scan",
                CaptureStatus = "Running",
                Region = runningMeasScanContainer.Name,
                MeasureParams = runningMeasScanContainer
            };

            // The scan parameters are attached as MeasureParams so the serialized status carries
            // the name, comment, settle time and mode together.
            _runningMeasurement = status;


        }

        /// <summary>
        /// Seeds five views (two thermal expansion, one magnetostriction, one raw dilation, one
        /// merged) and marks two of them as running. Views refer to regions, baselines, reference
        /// tables and calibrations by their path strings.
        /// </summary>
        private void SetupViewsList()
        {
            _viewContainerList = new List<BaseViewContainer>();
            // The same array instance is assigned to the first two views, so changing an element
            // of one view's SelectedMeasurementScans also changes the other's.
            var selectedScans = new string[]
            {
                @"C:\dalberel\Data\Projects\My First Project\regions\Temperature Scan 1"
            };

            // BaselineTable and StdRefDataTable are null here, while the second view fills both
            // in. The seeded views therefore cover both the empty and the filled case.
            var viewContainer1 = new ThermalExpansionViewContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\views\Thermal Expansion 1",
                ViewName = "Thermal Expansion 1",
                ThermExpAnalysisType = ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Absolute,
                SelectedMeasurementScans = selectedScans,
                StreamDataAfterThisPoint = "Temperature Scan 1",
                BaselineTable = null,
                StdRefDataTable = null,
                ComparisonRefTable = "CuTable.dat",
                TempSlopeAvg = 10,
                DilationAvgAndOutputInterval = 30,
                CellCalibrationVersion = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_current.cfg",
                ProbeCalibrationVersion = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_201600302-092343.cfg"
            };

            var viewContainer2 = new ThermalExpansionViewContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\views\Thermal Expansion 2",
                ViewName = "Thermal Expansion 2",
                ThermExpAnalysisType = ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Other,
                SelectedMeasurementScans = selectedScans,
                StreamDataAfterThisPoint = "",
                BaselineTable = @"C:\dalberel\Data\Projects\My First Project\baselines\Fake FuSi standard sample #234",
                StdRefDataTable = "FuSiTable.dat",
                ComparisonRefTable = "CuTable.dat",
                TempSlopeAvg = 10,
                DilationAvgAndOutputInterval = 30,
                CellCalibrationVersion = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_current.cfg",
                ProbeCalibrationVersion = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_current.cfg"
            };

            var viewContainer3 = new MagnetostrictionViewContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\views\Magnetostriction 1",
                ViewName = "Magnetostriction 1",
                MagstrictAnalysisType = MagnetostrictionViewContainer.MagnetostrictionAnalysisType.Relative,
                SelectedMeasurementScans = null,
                StreamDataAfterThisPoint = "",
                BaselineTable = @"C:\dalberel\Data\Projects\My First Project\baselines\Fake FuSi standard sample #234",
                FieldSlopeAvg = 60,
                DilationAvgAndOutputInterval = 60,
                CellCalibrationVersion = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_current.cfg",
                ProbeCalibrationVersion = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_201600302-092343.cfg"
            };

            // Lists all four seeded region paths, so this view spans every region type.
            var selectedScans4 = new string[]
            {
                @"C:\dalberel\Data\Projects\My First Project\regions\Temperature Scan 1",
                @"C:\dalberel\Data\Projects\My First Project\regions\Temperature Scan 2",
                @"C:\dalberel\Data\Projects\My First Project\regions\Field Scan 1",
                @"C:\dalberel\Data\Projects\My First Project\regions\Continuous Measurement 1"
            };

            var viewContainer4 = new RawDilationViewContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\views\Raw Dilation 1",
                ViewName = "Raw Dilation 1",
                SelectedMeasurementScans = selectedScans4,
                StreamDataAfterThisPoint = "Temperature Scan 1",
                OffsetMode = OffsetMode.Set,
                Offset = 1.234,
                CellCalibrationVersion = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_current.cfg",
                ProbeCalibrationVersion = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_201600302-092343.cfg"
            };

            // The merged view refers to the second and fourth views through their Path properties,
            // so its references keep matching those views. Each merged source gets its own prefix.
            MergeData[] mergeData4 = {
                new MergeData
                {
                    Path = viewContainer2.Path,
                    Prefix = "TE2"
                },
                new MergeData
                {
                    Path = viewContainer4.Path,
                    Prefix = "RD1"
                }
            };

            // DatFilePathParams is an empty array rather than null, so the merged view always
            // serializes with a list there.
            var viewContainer5 = new MergedViewContainer
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\views\Combined View 1",
                ViewName = "Combined View 1",
                ViewPathParams = mergeData4,
                DatFilePathParams = new MergeData[0]
            };

            _viewContainerList.Add(viewContainer1);
            _viewContainerList.Add(viewContainer2);
            _viewContainerList.Add(viewContainer3);
            _viewContainerList.Add(viewContainer4);
            _viewContainerList.Add(viewContainer5);

            // Seeds the first and third views as already running, so GetRunningViews has entries
            // before RunView is ever called.
            _runViewList = new List<ViewStatus>();
            // FullStatus is a free-form string; nothing in this class parses it.
            var runningViewStatus1 = new ViewStatus
            {
                ViewPath = viewContainer1.Path,
                FullStatus = "AcquisitionStatus.CaptureStatus.Running"
            };

            var runningViewStatus2 = new ViewStatus
            {
                ViewPath = viewContainer3.Path,
                FullStatus = "AcquisitionStatus.CaptureStatuss.Running"
            };

            _runViewList.Add(runningViewStatus1);
            _runViewList.Add(runningViewStatus2);
        }

        /// <summary>
        /// Seeds one finished thermal-expansion baseline table and four names in the generating
        /// list. GetListOfBaselineTables later turns the "#456" name into a finished table on its
        /// eleventh call and drops the two "Fail" names on its sixteenth. "Baseline Table
        /// NeverFinishes" is never removed.
        /// </summary>
        private void SetupBaselineTablesList()
        {
            _baselineTableContainerList = new List<BaselineTableContainer>();
            _generatingBaselineTableList = new List<string>();
            // Each row holds temperature, dilation and coefficient as strings, matching the three
            // column names on the last header line.
            var pt1 = new List<string> {"2.0", "10151.0", "-0.05"};
            var pt2 = new List<string> {"202.0", "9097.0", "-7.89"};
            var pt3 = new List<string> {"290.0", "8346.0", "8.52"};
            // Rows are kept as lists of strings, so numbers pass through JSON unchanged in text
            // form.
            var dataList = new List<List<string>>() {pt1, pt2, pt3};
            var header = new List<string>
            {
                "[Header]",
                "INFO,Output_Data_Interpolation:0",
                "INFO,Input_Data_Interpolation:0",
                "INFO,type:ThermalExpansion",
                "INFO,angle:0",
                "INFO,field:0.11",
                "INFO,standardReferenceID:FuSiTable",
                "[Data] ",
                "Sample Temperature (K),Dilation (ppm),Therm Exp Coeff (ppm/K)"
            };

            // The header lines reproduce a data file's [Header] and [Data] sections, with the
            // column titles as the last line.
            var dataTable = new BaselineTableContainer.DataTable() {header = header, data = dataList};

            // StandardReferencePath "FuSiTable.dat" matches the Path of the first reference table
            // seeded in SetupStdRefTablesList.
            var container = new BaselineTableContainer()
            {
                Path = @"C:\dalberel\Data\Projects\My First Project\baselines\Fake FuSi standard sample #234",
                TableName = "Fake FuSi standard sample #234",
                BaselineTableType = BaselineTableType.ThermalExpansion,
                SampleLength = 3.02,
                Field = 0.34,
                Angle = 0.2,
                StandardReferencePath = "FuSiTable.dat",
                Table = dataTable
            };

            _baselineTableContainerList.Add(container);
            // Removing entries from this list is how GetListOfBaselineTables simulates generation
            // finishing or failing, and it matches entries by exact name.
            _generatingBaselineTableList.Add("Fake FuSi standard sample #456");
            _generatingBaselineTableList.Add("Baseline Table NeverFinishes");
            _generatingBaselineTableList.Add("Baseline Table Generate Fail");
            _generatingBaselineTableList.Add("Baseline Table Generate Fail number 2");
        }

        /// <summary>
        /// Seeds two reference tables whose Path values ("FuSiTable.dat" and "CuTable.dat") are the
        /// identifiers that views and baseline tables use.
        /// </summary>
        private void SetupStdRefTablesList()
        {
            _stdRefTableContainerList = new List<StdRefTableContainer>();

            // Each row has three string values even though the header names only two columns.
            var pt1 = new List<string> { "2.0", "0.000720611640658", "1.1234" };
            var pt2 = new List<string> { "8", "0.0159084194189", "0.98765" };
            var pt3 = new List<string> { "40", "2.27776396", "0.0001233" };
            var pt4 = new List<string> { "200", "15.204924", "-3.12345" };
            var pt5 = new List<string> { "280", "16.4966305626", "4.21545" };


            var dataList = new List<List<string>>() { pt1, pt2, pt3, pt4, pt5 };
            // This one header list object is shared by both tables below, so changing it through
            // either table's DataTable changes both.
            var header = new List<string>
            {
                "[Header]",
                "TITLE, Cu",
                "INFO,Output_Data_Interpolation:2",
                "INFO,Input_Data_Interpolation:0",
                "[Data] ",
                "Temperature (K), Alpha (mm/K)"
            };

            // Wraps the header and the first five rows. GetReferenceTable returns the whole
            // container, table included.
            var dataTable1 = new StdRefTableContainer.DataTable() { header = header, data = dataList };

            var container1 = new StdRefTableContainer
            {
                Path = "FuSiTable.dat",
                Description = "Reference #1, 2K to 200K, Fused Silica, (full reference)",
                Table = dataTable1
            };

            var pt6 = new List<string> { "1.8", "-3.11795882483e-08", "2.13456" };
            var pt7 = new List<string> { "10", "-0.175", "5.67545" };
            var pt8 = new List<string> { "45", "-0.837", "12.12345" };
            var pt9 = new List<string> { "220", "0.23", "15.425654" };
            var pt10 = new List<string> { "320", "0.53", "22.24556" };

            var dataList2 = new List<List<string>>() { pt6, pt7, pt8, pt9, pt10 };
            
            // Reuses the header from the first table with a second set of rows.
            var dataTable2 = new StdRefTableContainer.DataTable() { header = header, data = dataList2 };

            // The Path here is the value that ComparisonRefTable fields in the seeded views point
            // to.
            var container2 = new StdRefTableContainer
            {
                Path = "CuTable.dat",
                Description = "Reference #2, 2K to 300K, Copper, (full reference)",
                Table = dataTable2
            };

            _stdRefTableContainerList.Add(container1);
            _stdRefTableContainerList.Add(container2);


        }

        /// <summary>
        /// Seeds two cell calibrations per serial number (C123 and C124), one marked IsCurrent and
        /// one not. It also builds a matching version record for each one.
        /// </summary>
        private void SetupCellCalibrationsList()
        {
            _cellCalibrationContainerList = new List<CellCalibrationContainer>();
            _cellCalVersionContainerList = new List<CalibrationVersionsContainer>();

            // These fixed creation times are reused as the VersionDate of the version records, so
            // each calibration and its version agree.
            DateTime dateTime1 = new DateTime(2016, 3, 29, 10, 30, 52);
            DateTime dateTime2 = new DateTime(2016, 3, 27, 14, 12, 56);
            DateTime dateTime4 = new DateTime(2016, 3, 27, 19, 05, 4);
            DateTime dateTime5 = new DateTime(2016, 3, 24, 08, 46, 43);

            // Path is the key GetCellCalibration matches against, and the seeded views use this
            // same path as CellCalibrationVersion.
            var container1 = new CellCalibrationContainer
            {
                Path = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_current.cfg",
                ThermTablePath = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\cache\ThermometerCal_current.tab",
                SerialNumber = "C123",
                CellConstant = 0.123,
                CellCapacitance = 0.456,
                CreationTime = dateTime1,
                IsCurrent = true
            };

            var container2 = new CellCalibrationContainer
            {
                Path = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_20160327-141256.cfg",
                ThermTablePath = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\cache\ThermometerCal_20160327-141256.tab",
                SerialNumber = "C123",
                CellConstant = 0.321,
                CellCapacitance = 0.654,
                CreationTime = dateTime2,
                IsCurrent = false
            };

            var container3 = new CellCalibrationContainer
            {
                Path = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C124\versions\calibration_current.cfg",
                ThermTablePath = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C124\cache\ThermometerCal_current.tab",
                SerialNumber = "C124",
                CellConstant = 0.124,
                CellCapacitance = 0.567,
                CreationTime = dateTime4,
                IsCurrent = true
            };

            var container4 = new CellCalibrationContainer
            {
                Path = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C124\versions\calibration_20160324-084643.cfg",
                ThermTablePath = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\cache\ThermometerCal_20160324-084643.tab",
                SerialNumber = "C124",
                CellConstant = 0.421,
                CellCapacitance = 0.765,
                CreationTime = dateTime5,
                IsCurrent = false
            };

            // GetListOfCells walks this list and keeps the first occurrence of each serial number,
            // giving ["C123","C124"].
            _cellCalibrationContainerList.Add(container1);
            _cellCalibrationContainerList.Add(container2);
            _cellCalibrationContainerList.Add(container3);
            _cellCalibrationContainerList.Add(container4);



            // Version records repeat the calibration's path in both Path and FilePath. Their
            // SerialNumber is what GetListOfCellCalibrations filters on.
            var versionsContainer1 = new CalibrationVersionsContainer
            {

                Path = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_current.cfg",
                FilePath = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_current.cfg",
                SerialNumber = "C123",
                VersionDate = dateTime1

            };

            var versionsContainer2 = new CalibrationVersionsContainer
            {
                
                Path = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_20160327-141256.cfg",
                FilePath = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_20160327-141256.cfg",
                SerialNumber = "C123",
                VersionDate = dateTime2
            };

            var versionsContainer3 = new CalibrationVersionsContainer
            {
                
                Path = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C124\versions\calibration_current.cfg",
                FilePath = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C124\versions\calibration_current.cfg",
                SerialNumber = "C124",
                VersionDate = dateTime4
            };

            var versionsContainer4 = new CalibrationVersionsContainer
            {
               
                Path = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C124\versions\calibration_20160324-084643.cfg",
                FilePath = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C124\versions\calibration_20160324-084643.cfg",
                SerialNumber = "C124",
                VersionDate = dateTime5
            };

            // The list order here is the order the filtered results come back in, because the
            // filter walks this list in order.
            _cellCalVersionContainerList.Add(versionsContainer1);
            _cellCalVersionContainerList.Add(versionsContainer2);
            _cellCalVersionContainerList.Add(versionsContainer3);
            _cellCalVersionContainerList.Add(versionsContainer4);
        }

        /// <summary>
        /// Seeds the current and the older calibration for probe P102, each with a matching version
        /// record. Every seeded sample set names P102, so any region resolves to both probe
        /// versions.
        /// </summary>
        private void SetupProbeCalibrationsList()
        {
            _probeCalibrationContainerList = new List<ProbeCalibrationContainer>();
            _probeCalVersionContainerList = new List<CalibrationVersionsContainer>();

            var dateTime1 = new DateTime(2016, 3, 21, 11, 22, 54);
            var dateTime2 = new DateTime(2016, 3, 2, 9, 23, 43);

            // The Path string is compared exactly by GetProbeCalibration and must equal what views
            // store as ProbeCalibrationVersion.
            var container1 = new ProbeCalibrationContainer
            {
                Path = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_current.cfg",
                SerialNumber = "P102",
                CreationTime = dateTime1,
                IsCurrent = true,
                ProbeCapacitance = 0.123
            };

            var container2 = new ProbeCalibrationContainer
            {
                Path = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_201600302-092343.cfg",
                SerialNumber = "P102",
                CreationTime = dateTime2,
                IsCurrent = false,
                ProbeCapacitance = 3.14159
            };
           

            _probeCalibrationContainerList.Add(container1);
            _probeCalibrationContainerList.Add(container2);

            // Version records reuse the calibration path and creation time, as the cell versions
            // do.
            var versionsContainer1 = new CalibrationVersionsContainer
            {
                Path = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_current.cfg",
                FilePath = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_current.cfg",
                SerialNumber = "P102",
                VersionDate = dateTime1
            };

            var versionsContainer2 = new CalibrationVersionsContainer
            {
                Path = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_201600302-092343.cfg",
                FilePath = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_201600302-092343.cfg",
                SerialNumber = "P102",
                VersionDate = dateTime2
            };
            
            _probeCalVersionContainerList.Add(versionsContainer1);
            _probeCalVersionContainerList.Add(versionsContainer2);

        }

        /// <summary>
        /// Clears the current project path to an empty string and returns null. Other lists keep
        /// their contents, so later queries still return the seeded project's data.
        /// </summary>
        public string CloseProject()
        {
            Console.WriteLine("Called CloseProject()");
            _currentProjPath = "";
   
            return null;
        }

        /// <summary>
        /// Records the folder as the current project and clears the current sample path to "". The
        /// seeded lists are left as they are, so a "new" project still lists the seeded items.
        /// </summary>
        public string CreateNewProject(string emptyFolderPath)
        {
            Console.WriteLine("Called CreateNewProject(" + emptyFolderPath + ")");
            _currentProjPath = emptyFolderPath;
            _currentSampleCellContainerPath = "";

            return null;
        }

        /// <summary>
        /// Returns the tracked path as-is: the seeded folder, "" after CloseProject, or the last
        /// folder passed to CreateNewProject or OpenProject.
        /// </summary>
        public string GetCurrentProjectPath()
        {
            Console.WriteLine("Called GetCurrentProjectPath()");

            return _currentProjPath;
        }

        /// <summary>
        /// Returns the same three fixed folder paths every time, serialized as a JSON array of
        /// strings.
        /// </summary>
        public string GetRecentProjects()
        {
            Console.WriteLine("Called GetRecentProjects()");

            List<string> recents = new List<string>
            {
                @"C:\Dalberel\Data\Dilatometer\Projects\Proj123",
                @"C:\Dalberel\Data\Dilatometer\Projects\Proj456",
                @"C:\Dalberel\Data\Dilatometer\Projects\Proj789"
            };

            return JsonConvert.SerializeObject(recents);
        }

        /// <summary>
        /// Accepts any folder without checking it and returns an empty error list, which serializes
        /// to "[]".
        /// </summary>
        public string OpenProject(string folderPath)
        {
            Console.WriteLine("Called OpenProject(" + folderPath + ")");
            _currentProjPath = folderPath;

            // An empty list signals success; callers that read the result as a list of
            // ErrorMessage see no entries.
            List<DilatometerOptionController.ErrorMessage> errlist = new List<DilatometerOptionController.ErrorMessage>();
            return JsonConvert.SerializeObject(errlist);
        }

        /// <summary>
        /// Has no side effects, so it can be polled.
        /// </summary>
        public string GetCurrentSampleCellPath()
        {
            Console.WriteLine("Called GetCurrentSampleCellPath()");

            // I believe this returns null if not set
            return _currentSampleCellContainerPath;
        }

        /// <summary>
        /// Returns only the Path values, in list order. Callers pass one of them to
        /// GetSampleCellProperties to get the full record.
        /// </summary>
        public string GetListOfSampleCellProperties()
        {
            Console.WriteLine("Called GetListOfSampleCellProperties()");
            return JsonConvert.SerializeObject(_sampleAndCellContainerList.Select(s => s.Path).ToList());
        }

        /// <summary>
        /// Exact path match. If nothing matches, Find yields null and the JSON result is the
        /// literal "null".
        /// </summary>
        public string GetSampleCellProperties(string sampleCellPath)
        {
            Console.WriteLine("Called GetSampleCellProperties(" + sampleCellPath + ")");
            return JsonConvert.SerializeObject(_sampleAndCellContainerList.Find(item => item.Path == sampleCellPath));
        }

        /// <summary>
        /// Adds a new container when sampleCellPath is null or empty; otherwise it replaces the
        /// container whose Path matches. The saved container becomes the current sample set. It
        /// returns the new path only when creating; updates and failures return "".
        /// </summary>
        public string SetSampleCellProperties(string sampleCellPath, string dictionaryOfFieldValues)
        {
            Console.WriteLine("Called SetSampleCellProperties(" + sampleCellPath + "," + sampleCellPath + ")");

            // Stays "" on the update path and on any exception, which is why only creations return
            // a non-empty string.
            string newPath = "";
            try
            {
                // Deserializes straight into SampleCellPropContainer, so fields missing from the
                // JSON take that type's defaults.
                var container = JsonConvert.DeserializeObject<SampleCellPropContainer>(dictionaryOfFieldValues);

                // Add or update container to list
                if (string.IsNullOrEmpty(sampleCellPath))
                {
                    // New container
                    newPath = @"C:\dalberel\Data\Projects\My First Project\samplecellproperties\" + container.SampleName;
                    // The new path is the fixed samples folder plus SampleName. Two saves with the
                    // same name produce two entries with the same Path, and Find returns the
                    // first.
                    container.Path = newPath;
                    // EffectiveTimestamp becomes the seconds elapsed since the Unix epoch in UTC,
                    // with a fractional part from TotalSeconds.
                    DateTime day1970 = new DateTime(1970, 01, 01, 0, 0, 0);
                    System.TimeSpan timeSpan = DateTime.Now.ToUniversalTime() - day1970;
                    container.EffectiveTimestamp = timeSpan.TotalSeconds;


                    _sampleAndCellContainerList.Add(container);
                }
                else
                {
                    // Existing container - assume everything is an update.
                    container.Path = sampleCellPath;
                    // First throws InvalidOperationException when no container has this path. The
                    // outer catch then logs it and the method returns "", leaving the list
                    // unchanged.
                    var item = _sampleAndCellContainerList.First(container1 => container1.Path == sampleCellPath);
                    var index = _sampleAndCellContainerList.IndexOf(item);
                    if (index != -1)
                    {
                        _sampleAndCellContainerList[index] = container;
                    }
                }


                // Runs only if no exception occurred, so a failed save does not change the current
                // sample set.
                _currentSampleCellContainerPath = container.Path;
           }
            catch (Exception e)
            {
                // Every exception in the try block lands here, including a missing path on update
                // and a JSON payload of "null", which makes container null.
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }

            // Example: an empty path with SampleName "A" returns the samples folder path ending in
            // "\A"; an existing path returns "".
            return newPath;
        }


        /// <summary>
        /// Parses the payload only to log it. Whether or not parsing succeeds, it returns the same
        /// three Conditional messages.
        /// </summary>
        public string ValidateSampleCellProperties(string dictionaryOfFieldValues)
        {
            Console.WriteLine("Called ValidateSampleCellProperties(" + dictionaryOfFieldValues + ")");

            Console.WriteLine("....Unpacking Json....");
            try
            {
                var container = JsonConvert.DeserializeObject<SampleCellPropContainer>(dictionaryOfFieldValues);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }

            // The fixed errors let the GUI exercise its handling of non-fatal warnings on every
            // validation.
            List<DilatometerOptionController.ErrorMessage> errors = new List<DilatometerOptionController.ErrorMessage>
            {
                new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional),
                new DilatometerOptionController.ErrorMessage("Conditional Error 2", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional),
                new DilatometerOptionController.ErrorMessage("Conditional Error 3", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional)
            };

            return JsonConvert.SerializeObject(errors);
        }

        /// <summary>
        /// Marks the current measurement as "Idle", which unblocks the Start* methods.
        /// _runningMeasurement is set in the constructor, so it is non-null here.
        /// </summary>
        public string AbortMeasurement()
        {
            Console.WriteLine("Called AbortMeasurement()");
            _runningMeasurement.CaptureStatus = "Idle";
            return null;
        }

        /// <summary>
        /// Builds fresh defaults on each call: empty name and comment, a 60 s settle time and
        /// streaming on start.
        /// </summary>
        public string GetDefaultContinuousScanParams()
        {
            Console.WriteLine("Called GetDefaultContinuousScanParams()");
            ContinuousMeasurementScanContainer defaultContainer = new ContinuousMeasurementScanContainer
            {
                Name = "",
                Comment = "",
                ControlMode = MeasureAction.Start,
                Mode = AcquisitionMode.Standard,
                SettleTime = 60,
                StreamOnStart = true
            };

            return JsonConvert.SerializeObject(defaultContainer);
        }

        /// <summary>
        /// Default field scan goes from 98 to 1 at rate 0.1, linear approach, persistent magnet
        /// mode, with the same settle and streaming defaults as the other scans.
        /// </summary>
        public string GetDefaultScanHParams()
        {
            Console.WriteLine("Called GetDefaultScanHParams()");
            FieldScanContainer defaultContainer = new FieldScanContainer
            {
                Name = "",
                Comment = "",
                FieldStart = 98,
                FieldFinal = 1,
                FieldRate = 0.1,
                Mode = AcquisitionMode.Standard,
                FieldApproachMode = FieldApproachType.Linear,
                MagnetDriveMode = MagnetMode.Persistent,
                SettleTime = 60,
                StreamOnStart = true
            };

            return JsonConvert.SerializeObject(defaultContainer);
        }

        /// <summary>
        /// Default temperature scan goes from 400 to 2 at rate 0.1 in FastSettle mode.
        /// </summary>
        public string GetDefaultScanTParams()
        {
            Console.WriteLine("Called GetDefaultScanTParams()");
            TemperatureScanContainer defaultContainer = new TemperatureScanContainer
            {
                Name = "",
                Comment = "",
                TempStart = 400,
                TempFinal = 2,
                TempRate = 0.1,
                Mode = AcquisitionMode.Standard,
                SettleTime = 60,
                TempMode = TempApproachType.FastSettle,
                StreamOnStart = true
            };

            return JsonConvert.SerializeObject(defaultContainer);
        }


        /// <summary>
        /// Returns only region paths, in list order. This list includes regions appended later by
        /// GetMeasurementStatus and SetMeasurementRegionProperties.
        /// </summary>
        public string GetListOfMeasurementRegions()
        {
            Console.WriteLine("Called GetListOfMeasurementRegions()");
            return JsonConvert.SerializeObject(_measurementRegionContainerList.Select(m => m.Path).ToList());
        }

        /// <summary>
        /// Exact path match; an unknown path yields the JSON literal "null".
        /// </summary>
        public string GetMeasurementRegionProperties(string regionPath)
        {
            Console.WriteLine("Called GetMeasurementRegionProperties(" + regionPath + ")");
            return JsonConvert.SerializeObject(_measurementRegionContainerList.Find(item => item.Path == regionPath));
        }

        /// <summary>
        /// Returns the current measurement status. On the eleventh call since the process started,
        /// it also marks the measurement "Idle" and appends a finished "Temperature Scan 3" region.
        /// </summary>
        public string GetMeasurementStatus()
        {
            Console.WriteLine("Called GetMeasurementStatus()");
            // measStatCount is checked before it is incremented, so the value 10 is seen on the
            // eleventh call. Because the counter keeps growing, this branch runs only once per
            // process.
            if (measStatCount == 10)
            {
                _runningMeasurement.CaptureStatus = "Idle";
                // Current time as seconds since the Unix epoch in UTC, so the new region ends at
                // the moment of the call.
                DateTime day1970 = new DateTime(1970, 01, 01, 0, 0, 0);
                System.TimeSpan timeSpan = DateTime.Now.ToUniversalTime() - day1970;
                double timeStampNow = timeSpan.TotalSeconds;
                // The region starts 10,000,000 s (about 115.7 days) before now and refers to the
                // second sample set, so cell C124 calibrations apply to it.
                var newMeasRegionContainer = new MeasurementRegionContainer
                {
                    
                    Path = @"C:\dalberel\Data\Projects\My First Project\regions\Temperature Scan 3",
                    MeasurementRegionName = "Temperature Scan 3",
                    SamplePropertiesId = @"C:\dalberel\Data\Projects\My First Project\samplecellproperties\Fake Sample and Cell Prop 2",
                    MeasRegionType = MeasurementRegionContainer.RegionType.vsT,
                    StartTimestamp = timeStampNow - 10000000,
                    EndTimestamp = timeStampNow,
                    StartField = 0.34,
                    EndField = 0.34,
                    StartTemperature = 1.9,
                    EndTemperature = 300
                };

                // Appending here makes the finished scan appear in the next
                // GetListOfMeasurementRegions call.
                _measurementRegionContainerList.Add(newMeasRegionContainer);
            }

            // Incremented after the check on every call, including the eleventh.
            measStatCount++;
            return JsonConvert.SerializeObject(_runningMeasurement);
        }

        /// <summary>
        /// Creates a user region when regionPath is null and the payload has IsUserRegion set; any
        /// other input replaces the region whose Path equals regionPath. It returns the stored
        /// path, or "" if anything throws, such as an unknown path.
        /// </summary>
        public string SetMeasurementRegionProperties(string regionPath, string measRegProperties)
        {
            Console.WriteLine("Called SetMeasurementRegionProperties(" + regionPath + ", " + measRegProperties + ")");

            string newPath = "";
            try
            {
                var meastContainer = JsonConvert.DeserializeObject<MeasurementRegionContainer>(measRegProperties);
                Console.WriteLine(meastContainer.ToString());
                Console.WriteLine("....End Unpacking Json....");


                // A null regionPath without IsUserRegion falls into the update branch. First then
                // throws unless some region has a null Path, and the method returns "".
                if (regionPath == null && meastContainer.IsUserRegion)
                {
                    // Only the name, comments and timestamps come from the payload. The sample
                    // set, region type, fields and temperatures are fixed to the first sample set
                    // and vsT values.
                    var testContainer = new MeasurementRegionContainer
                    {
                        Path = @"C:\dalberel\Data\Projects\My First Project\regions\" + meastContainer.MeasurementRegionName,
                        MeasurementRegionName = meastContainer.MeasurementRegionName,
                        Comments = meastContainer.Comments,
                        SamplePropertiesId = @"C:\dalberel\Data\Projects\My First Project\samplecellproperties\Fake Sample and Cell Prop 1",
                        MeasRegionType = MeasurementRegionContainer.RegionType.vsT, // FOR USER DISREGARD THIS
                        StartTimestamp = meastContainer.StartTimestamp,
                        EndTimestamp = meastContainer.EndTimestamp,
                        StartField = 0.34,
                        EndField = 0.34,
                        StartTemperature = 1.9,
                        EndTemperature = 300,
                         IsUserRegion = true
                    };

                    _measurementRegionContainerList.Add(testContainer);
                    newPath = testContainer.Path;

                    // The info box is shown through MsgBox after the region is stored, so the
                    // region exists even if the box is dismissed.
                    string newMessage0 = "For simulator, we assume this user region corresponds to Temperature Scan 1 and use it as a basis for creating the new Measurement Scan.";
                    MsgBox failIdMsgBox0 = new MsgBox("From fake server...");
                    failIdMsgBox0.ShowInfo(newMessage0);
                }
                else
                {
                    // Existing container - assume everything is an update.
                    meastContainer.Path = regionPath;
                    // Throws InvalidOperationException when no region has this path; the catch
                    // below turns that into a "" result.
                    var item = _measurementRegionContainerList.First(container1 => container1.Path == regionPath);
                    var index = _measurementRegionContainerList.IndexOf(item);
                    if (index != -1)
                    {
                        _measurementRegionContainerList[index] = meastContainer;
                    }
                    newPath = meastContainer.Path;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }
            // "" means the save failed or threw. Otherwise the caller gets the path under which
            // the region is now stored.
            return newPath;
        }

        /// <summary>
        /// Starts a continuous measurement unless one is already "Running". A refusal returns a
        /// single Fatal ErrorMessage, success returns a single Conditional one, and a parse failure
        /// returns null. Each result is one serialized object, not a list.
        /// </summary>
        public string StartContinuousScan(string dictOfParams)
        {
            Console.WriteLine("Called StartContinuousScan(" + dictOfParams + ")");

            try
            {
                var container = JsonConvert.DeserializeObject<ContinuousMeasurementScanContainer>(dictOfParams);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");

                // The running check uses the exact string "Running", so any other CaptureStatus,
                // including "Idle", lets a new measurement start.
                if (_runningMeasurement != null && _runningMeasurement.CaptureStatus == "Running")
                {
                    DilatometerOptionController.ErrorMessage msg0 =
                       new DilatometerOptionController.ErrorMessage("Measurement already running!",
                           DilatometerOptionController.ErrorMessage.ErrorSeverity.Fatal);
                    return JsonConvert.SerializeObject(msg0);
                }

                // Replaces the whole status object; Region takes the scan name, so a region with
                // that name is what later calls expect to find.
                _runningMeasurement = new MeasurementStatusContainer
                {
                    Name = container.Name,
                    MeasureType = "Continuous Measure",
                    CaptureStatus = "Running",
                    Region = container.Name,
                    MeasureParams = container
                };

               
                // Reaching this point means the scan started; the Conditional message is returned
                // alongside that success.
                DilatometerOptionController.ErrorMessage msg =
                    new DilatometerOptionController.ErrorMessage("This is an errorMsg",
                        DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional);

                return JsonConvert.SerializeObject(msg);
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }
            // Reached only after an exception, for example invalid JSON or a "null" payload making
            // container.ToString() throw.
            return null;
           
        }

        /// <summary>
        /// Same flow as StartContinuousScan, but it parses a FieldScanContainer and records
        /// MeasureType "Field Scan".
        /// </summary>
        public string StartScanH(string dictOfParams)
        {
            Console.WriteLine("Called StartScanH(" + dictOfParams + ")");

            try
            {
                var container = JsonConvert.DeserializeObject<FieldScanContainer>(dictOfParams);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");

                if (_runningMeasurement != null && _runningMeasurement.CaptureStatus == "Running")
                {
                    DilatometerOptionController.ErrorMessage msg0 =
                       new DilatometerOptionController.ErrorMessage("Measurement already running!",
                           DilatometerOptionController.ErrorMessage.ErrorSeverity.Fatal);
                    return JsonConvert.SerializeObject(msg0);
                }

                _runningMeasurement = new MeasurementStatusContainer
                {
                    Name = container.Name,
                    MeasureType = "Field Scan",
                    CaptureStatus = "Running",
                    Region = container.Name,
                    MeasureParams = container
                };


                DilatometerOptionController.ErrorMessage msg =
                    new DilatometerOptionController.ErrorMessage("This is an errorMsg",
                        DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional);

                return JsonConvert.SerializeObject(msg);
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }

            return null;
        }

        /// <summary>
        /// Same flow as StartContinuousScan, but it parses a TemperatureScanContainer and records
        /// MeasureType "Temperature Scan".
        /// </summary>
        public string StartScanT(string dictOfParams)
        {
            Console.WriteLine("Called StartScanT(" + dictOfParams + ")");

            try
            {
                var container = JsonConvert.DeserializeObject<TemperatureScanContainer>(dictOfParams);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");

                if (_runningMeasurement != null && _runningMeasurement.CaptureStatus == "Running")
                {
                    DilatometerOptionController.ErrorMessage msg0 =
                       new DilatometerOptionController.ErrorMessage("Measurement already running!",
                           DilatometerOptionController.ErrorMessage.ErrorSeverity.Fatal);
                    return JsonConvert.SerializeObject(msg0);
                }

                _runningMeasurement = new MeasurementStatusContainer
                {
                    Name = container.Name,
                    MeasureType = "Temperature Scan",
                    CaptureStatus = "Running",
                    Region = container.Name,
                    MeasureParams = container
                };


                DilatometerOptionController.ErrorMessage msg =
                    new DilatometerOptionController.ErrorMessage("This is an errorMsg",
                        DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional);

                return JsonConvert.SerializeObject(msg);
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }
            return null;
        }

        /// <summary>
        /// Returns a JSON list of ErrorMessage. It always ends with one Conditional entry, and a
        /// Fatal "BAD JSON!!!" entry comes first when parsing or logging the payload throws.
        /// </summary>
        public string ValidateContinuousScanParams(string scanParams)
        {
            Console.WriteLine("Called ValidateContinuousScanParams(" + scanParams + ")");

            Console.WriteLine("....Unpacking Json....");
            List<DilatometerOptionController.ErrorMessage> errList = new List<DilatometerOptionController.ErrorMessage>();
            try
            {
                var container = JsonConvert.DeserializeObject<ContinuousMeasurementScanContainer>(scanParams);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
                // Added before the fixed Conditional entry, so a failed parse gives a two-item
                // list with the Fatal item first.
                errList.Add(new DilatometerOptionController.ErrorMessage("BAD JSON!!!", DilatometerOptionController.ErrorMessage.ErrorSeverity.Fatal));
            }

            // Added on every path, so the list is never empty.
            errList.Add(new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional));

            return JsonConvert.SerializeObject(errList);
        }

        /// <summary>
        /// Same pattern as the other Validate methods: a Fatal entry on parse failure, then one
        /// fixed Conditional entry.
        /// </summary>
        public string ValidateMeasurementRegionProperties(string measRegProperties)
        {
            Console.WriteLine("Called ValidateMeasurementRegionProperties(" + measRegProperties + ")");

            Console.WriteLine("....Unpacking Json....");
            List<DilatometerOptionController.ErrorMessage> errList = new List<DilatometerOptionController.ErrorMessage>();
            try
            {
                var container = JsonConvert.DeserializeObject<MeasurementRegionContainer>(measRegProperties);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
                errList.Add(new DilatometerOptionController.ErrorMessage("BAD JSON!!!", DilatometerOptionController.ErrorMessage.ErrorSeverity.Fatal));
            }
            errList.Add(new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional));
            return JsonConvert.SerializeObject(errList);
        }

        /// <summary>
        /// Same pattern, parsing the payload as a FieldScanContainer.
        /// </summary>
        public string ValidateScanHParams(string scanParams)

        {
            Console.WriteLine("Called ValidateScanHParams(" + scanParams + ")");

            Console.WriteLine("....Unpacking Json....");
            List<DilatometerOptionController.ErrorMessage> errList = new List<DilatometerOptionController.ErrorMessage>();
            try
            {
                var container = JsonConvert.DeserializeObject<FieldScanContainer>(scanParams);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
                errList.Add(new DilatometerOptionController.ErrorMessage("BAD JSON!!!", DilatometerOptionController.ErrorMessage.ErrorSeverity.Fatal));
            }

            errList.Add(new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional));

            return JsonConvert.SerializeObject(errList);
        }

        /// <summary>
        /// Same pattern, parsing the payload as a TemperatureScanContainer.
        /// </summary>
        public string ValidateScanTParams(string scanParams)
        {
            Console.WriteLine("Called ValidateScanTParams(" + scanParams + ")");

            Console.WriteLine("....Unpacking Json....");

            List<DilatometerOptionController.ErrorMessage> errList = new List<DilatometerOptionController.ErrorMessage>();
            
            try
            {
                var container = JsonConvert.DeserializeObject<TemperatureScanContainer>(scanParams);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
                errList.Add(new DilatometerOptionController.ErrorMessage("BAD JSON!!!", DilatometerOptionController.ErrorMessage.ErrorSeverity.Fatal));
            }

            errList.Add(new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional));
            
            return JsonConvert.SerializeObject(errList);
            
        }

          
        /// <summary>
        /// Parses the generation parameters and returns a path built from TableName. New requests
        /// only add the name to the generating list; GetListOfBaselineTables turns only the seeded
        /// "#456" name into a finished table. A success box is shown, and any exception leaves the
        /// result "".
        /// </summary>
        public string GenerateBaselineTable(string baselinePath, string baselineGenerateParams)
        {
            Console.WriteLine("Called GenerateBaselineTable(" + baselinePath + ", " + baselineGenerateParams + ")");

            Console.WriteLine("....Unpacking Json....");

            string newPath = "";
            BaselineGeneratorContainer container = new BaselineGeneratorContainer();
            try
            {
                container = JsonConvert.DeserializeObject<BaselineGeneratorContainer>(baselineGenerateParams);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");

                string newMessage = "";
                // An empty or null baselinePath means a new table; any other value is treated as
                // overwriting and changes no list.
                if (string.IsNullOrEmpty(baselinePath))
                {
                    // Example: TableName "B1" returns the fixed project's views folder path ending
                    // in "\B1", and "B1" joins the generating list.
                    newPath = @"C:\dalberel\Data\Projects\My First Project\views\" + container.TableName;
                    _generatingBaselineTableList.Add(container.TableName);
                    newMessage = "You successfully generated a new baseline table. Sadly, the simulator is still under construction and will only add the table to the generating list...\n\nBut clap yourself on the back anyway!";
                }
                else
                {
                    newPath = @"C:\dalberel\Data\Projects\My First Project\views\" + container.TableName;
                    newMessage = "You successfully overwrote an old baseline table with a new one. Sadly, the simulator is still under construction and doesn't do anything...\n\nBut clap yourself on the back anyway!";
                }

                // The box is shown only on success; when parsing throws, control jumps past it to
                // the catch.
                MsgBox failIdMsgBox = new MsgBox("HOORAY!");
                failIdMsgBox.Show(newMessage, MessageBoxButton.OK,
                                               MessageBoxImage.Asterisk);
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }
            // "" when parsing failed; otherwise the path built from TableName.
            return newPath;
        }

        /// <summary>
        /// Logs the parsed parameters and always returns one Conditional error, even when the JSON
        /// cannot be parsed.
        /// </summary>
        public string ValidateGenerateBaselineTable(string baselinePath, string baselineGenerateParams)
        {
            Console.WriteLine("Called ValidateGenerateBaselineTable(" + baselinePath + ", " + baselineGenerateParams);

            Console.WriteLine("....Unpacking Json....");
            BaselineGeneratorContainer container = new BaselineGeneratorContainer();
            try
            {
                container = JsonConvert.DeserializeObject<BaselineGeneratorContainer>(baselineGenerateParams);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }

            List<DilatometerOptionController.ErrorMessage> errList = new List<DilatometerOptionController.ErrorMessage>();
            errList.Add(new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional));

            return JsonConvert.SerializeObject(errList);
        }

        /// <summary>
        /// Returns the names still in the generating list, which shrinks as GetListOfBaselineTables
        /// reaches call counts 10 and 15.
        /// </summary>
        public string GetGeneratingBaselineTables()
        {
            return JsonConvert.SerializeObject(_generatingBaselineTableList);
        }

        /// <summary>
        /// Exact path match against finished tables; a generating name or unknown path yields
        /// "null".
        /// </summary>
        public string GetBaselineTable(string baselinePath)
        {
            Console.WriteLine("Called GetBaselineTable(" + baselinePath + ")");
            return JsonConvert.SerializeObject(_baselineTableContainerList.Find(item => item.Path == baselinePath));
        }

        /// <summary>
        /// Throws NotImplementedException for every input.
        /// </summary>
        public string GetBaselineTableFromFile(string filePath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns default generation parameters for "T" (thermal expansion) or "H"
        /// (magnetostriction). The two defaults differ only in BaselineType. The comparison is
        /// case-sensitive, and any other value throws ArgumentException.
        /// </summary>
        public string GetDefaultGenerateBaselineParams(string typeTorH)
        {
            Console.WriteLine("Called GetDefaultGenerateBaselineParams(" + typeTorH + ")");
            // MeasureRegionPaths is an empty array rather than null, so callers can iterate it
            // directly.
            if (typeTorH == "T")
            {
                BaselineGeneratorContainer baselineGenerateParams = new BaselineGeneratorContainer
                {
                    PointCount = 100,
                    SlopeAverage = 30.0f,
                    DilationAveragingAndOutputInterval = 600.0f,
                    BaselineType = BaselineType.ThermalExpansion,
                    MeasureRegionPaths = new String[] { },
                    TableName = "Default Table Name",
                    ReferenceDataID = ""
                };
                
                return JsonConvert.SerializeObject(baselineGenerateParams);
            }
            else if (typeTorH == "H")
            {
                BaselineGeneratorContainer baselineGenerateParams = new BaselineGeneratorContainer
                {
                    PointCount = 100,
                    SlopeAverage = 30.0f,
                    DilationAveragingAndOutputInterval = 600.0f,
                    BaselineType = BaselineType.Magnetostriction,
                    MeasureRegionPaths = new String[] { },
                    TableName = "Default Table Name",
                    ReferenceDataID = ""
                };

                return JsonConvert.SerializeObject(baselineGenerateParams);
            }
            else throw new ArgumentException("Calling GetDefaultGenerateBaselineParams: Type must be either 'T' or 'H'.");
        }

        /// <summary>
        /// Throws NotImplementedException for every input.
        /// </summary>
        public string GetDirectoryOfBaselineFiles(string projectPath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the paths of finished baseline tables. On the eleventh call it moves "Fake FuSi
        /// standard sample #456" from the generating list into the finished list as a
        /// magnetostriction table. On the sixteenth it drops both "Fail" names, which simulates
        /// failed generations disappearing.
        /// </summary>
        public string GetListOfBaselineTables()
        {
            Console.WriteLine("Called GetListOfBaselineTables()");

            // The counter is compared before it is incremented at the end, so 10 matches the
            // eleventh call. The counter only grows, so this branch runs once per process.
            if (baselineTableCallCount == 10)
            {
               

                // Finally add the next file after 10 calls
                var pt1 = new List<string> { "-90000.0", "10151.0", "-0.05" };
                var pt2 = new List<string> { "0.0", "9097.0", "-7.89" };
                var pt3 = new List<string> { "90000.0", "8346.0", "8.52" };
                var dataList = new List<List<string>>() { pt1, pt2, pt3 };
                var header = new List<string>
                {
                    "[Header]",
                    "INFO,Output_Data_Interpolation:0",
                    "INFO,Input_Data_Interpolation:0",
                    "INFO,type:Magnetostriction",
                    "INFO,angle:0",
                    "INFO,temperature:4.6",
                    "[Data] ",
                    "Field (Oe),Dilation (ppm),Magnetostriction Coeff (ppm/Oe)"
                };



                var dataTable = new BaselineTableContainer.DataTable() { header = header, data = dataList };

                var container = new BaselineTableContainer()
                {
                    Path = @"C:\dalberel\Data\Projects\My First Project\baselines\Fake FuSi standard sample #456",
                    TableName = "Fake FuSi standard sample #456",
                    BaselineTableType = BaselineTableType.Magnetostriction,
                    SampleLength = 3.12,
                    Temperature = 4.6,
                    Angle = 45,
                    Table = dataTable
                };

                // If the name is already gone, Find returns null and Remove(null) returns false
                // without throwing, so the table is still added.
                _generatingBaselineTableList.Remove(_generatingBaselineTableList.Find(item => item == container.TableName));
                _baselineTableContainerList.Add(container);
            }

            // Removal without adding a table is how a failed generation looks to the GUI: the name
            // vanishes from the generating list and never appears as a finished table.
            if (baselineTableCallCount == 15)
            {
                // Remove fail ones
                _generatingBaselineTableList.Remove(_generatingBaselineTableList.Find(item => item == "Baseline Table Generate Fail"));
                _generatingBaselineTableList.Remove(_generatingBaselineTableList.Find(item => item == "Baseline Table Generate Fail number 2"));
            }

            

            // Incremented after both checks on every call, so calls 11 and 16 see the values 10
            // and 15.
            baselineTableCallCount++;

            // After the eleventh call this list has two paths: the seeded table and the "#456"
            // table.
            return JsonConvert.SerializeObject(_baselineTableContainerList.Select(b => b.Path).ToList());
        }

        /// <summary>
        /// Shows a message naming the table and returns "" without changing any list.
        /// </summary>
        public string ImportBaselineTable(string tableName)
        {
            string emptyPath = "";
            string newMessage = "Called method: ImportBaselineTable(string " + tableName + ")\n\nCurrently does not do anything.";

            MsgBox failIdMsgBox = new MsgBox("HOORAY!");
            failIdMsgBox.Show(newMessage, MessageBoxButton.OK,
                                           MessageBoxImage.Asterisk);
           return emptyPath;
        }


        /// <summary>
        /// Parses the interpolation parameters and shows a box with the baseline path, file path,
        /// column name and increment; no file is written. It returns one Conditional error whether
        /// or not parsing succeeded.
        /// </summary>
        public string SaveBaselineInterpolatedTableToMVFile(string baselinePath, string dictionaryOfBaselineProps, string datafilePath)
        {
            try
            {
                
                Console.WriteLine("Called GenerateBaselineTable(" + baselinePath + ", " + JsonConvert.DeserializeObject<BaselineInterpolationParamsContainer>(dictionaryOfBaselineProps) + ", " + datafilePath + ")");
                Console.WriteLine("....Unpacking Json....");


                // Parsed a second time for the message. The log line above already parsed it once,
                // so an invalid payload throws there first and skips this.
                var container =
                    JsonConvert.DeserializeObject<BaselineInterpolationParamsContainer>(dictionaryOfBaselineProps);
                string newMessage = "You successfully called SaveBaselineInterpolatedTableToMVFile:" +
                                    "\nBaseline path: " + baselinePath +
                                    "\nNew file path: " + datafilePath +
                                    "\nTable Column: " + container.InterpolationColumnName +
                                    "\nInterpolation Increment" + container.InterpolationIncrement +
                                    "\n\n. Sadly, the simulator is still under construction and doesn't do anything...\n\nBut clap yourself on the back anyway!";

                MsgBox failIdMsgBox = new MsgBox("HOORAY!");
                failIdMsgBox.Show(newMessage, MessageBoxButton.OK,
                                               MessageBoxImage.Asterisk);
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }

            // Built after the try/catch, so callers get the same single-entry list on success and
            // on failure.
            List<DilatometerOptionController.ErrorMessage> errList = new List<DilatometerOptionController.ErrorMessage>();
            errList.Add(new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional));
            return JsonConvert.SerializeObject(errList);
        }



        /// <summary>
        /// Shows a box naming the baseline and target file and returns one Conditional error;
        /// nothing is written.
        /// </summary>
        public string SaveBaselineTableToMVFile(string baselinePath, string datafilePath)
        {
            Console.WriteLine("Called GenerateBaselineTable(" + baselinePath + ", " + datafilePath + ")");

            Console.WriteLine("....Unpacking Json....");
            try
            {
                string newMessage = "You successfully called SaveBaselineTableToMvFile:" + 
                                    "\nBaseline path: " + baselinePath + 
                                    "\nNew file path: " + datafilePath +
                                    "\n\n. Sadly, the simulator is still under construction and doesn't do anything...\n\nBut clap yourself on the back anyway!";

                MsgBox failIdMsgBox = new MsgBox("HOORAY!");
                failIdMsgBox.Show(newMessage, MessageBoxButton.OK,
                                               MessageBoxImage.Asterisk);
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }

            List<DilatometerOptionController.ErrorMessage> errList = new List<DilatometerOptionController.ErrorMessage>();
            errList.Add(new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional));
            return JsonConvert.SerializeObject(errList);
        }

        /// <summary>
        /// Replaces the finished table whose Path equals baselinePath with the parsed payload and
        /// returns that path. It never adds tables; an unknown path makes First throw, and the
        /// result is "".
        /// </summary>
        public string SetBaselineTable(string baselinePath, string baselineProps)
        {
            Console.WriteLine("Called SetBaselineTable(" + baselinePath + ", " + baselineProps + ")");

            string newPath = "";
            try
            {
                var baselineTableContainer = JsonConvert.DeserializeObject<BaselineTableContainer>(baselineProps);
                Console.WriteLine(baselineTableContainer.ToString());
                Console.WriteLine("....End Unpacking Json....");

                // Existing container - assume everything is an update.
                baselineTableContainer.Path = baselinePath;
                // Throws InvalidOperationException when no table has this path, which the catch
                // turns into a "" result.
                var item = _baselineTableContainerList.First(container1 => container1.Path == baselinePath);
                var index = _baselineTableContainerList.IndexOf(item);
                if (index != -1)
                {
                    _baselineTableContainerList[index] = baselineTableContainer;
                }

                newPath = baselineTableContainer.Path;
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }

            return newPath;
        }


        /// <summary>
        /// Logs the parsed table and always returns one Conditional error, even for JSON that fails
        /// to parse.
        /// </summary>
        public string ValidateBaselineTable(string baselinePath, string baselineProps)
        {
            Console.WriteLine("Called ValidateBaselineTable(" + baselinePath + ", " + baselineProps);

            Console.WriteLine("....Unpacking Json....");
            BaselineTableContainer container = new BaselineTableContainer();
            try
            {
                container = JsonConvert.DeserializeObject<BaselineTableContainer>(baselineProps);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }

            List<DilatometerOptionController.ErrorMessage> errList = new List<DilatometerOptionController.ErrorMessage>();
            errList.Add(new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional));
            
            return JsonConvert.SerializeObject(errList);
        }

        /// <summary>
        /// Removes the first running entry whose ViewPath matches. If none matches, Find gives null
        /// and Remove(null) removes nothing. Duplicate entries added by repeated RunView calls need
        /// one AbortView each.
        /// </summary>
        public string AbortView(string viewPath)
        {
            Console.WriteLine("Called AbortView(" + viewPath + ")");

            // Remove item from list
            _runViewList.Remove(_runViewList.Find(item => item.ViewPath == viewPath));

            return null;
        }

        /// <summary>
        /// Returns default properties for the view type named by type ("Thermal Expansion",
        /// "Magnetostriction", "Raw Dilation" or "Merged"). Any other value matches no case and
        /// returns "".
        /// </summary>
        public string GetDefaultViewProperties(string type)
        {
            Console.WriteLine("Called GetDefaultViewProperties(" + type + ")");
      

            // Clearing the list leaves ViewRecordJsonConverter as the only converter.
            // SetViewProperties and ValidateViewProperties configure the same converter when
            // reading views, so defaults go through the same converter as submitted views.
            var jsonSerializerSettings = new JsonSerializerSettings();
                        jsonSerializerSettings.Converters.Clear();
                        jsonSerializerSettings.Converters.Add(new ViewRecordJsonConverter());

            // Stays "" when type matches no case.
            string viewProperties = "";

            string cellCalVersion = null;
            string probeCalVersion = null;
            string baseLineTable = null;
            string stdRefDataTable = null;

            var selectedScans = new string[] { };

            
            // Case labels are exact, case-sensitive strings.
            switch (type)
            {
                case "Thermal Expansion":
                {
                    BaseViewContainer thermalExpansionViewProperties = new ThermalExpansionViewContainer
                    {
                        ViewName = "",
                        ThermExpAnalysisType =
                            ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Absolute,
                        SelectedMeasurementScans = selectedScans,
                        StreamDataAfterThisPoint = null,
                         BaselineTable = baseLineTable,
                        StdRefDataTable = stdRefDataTable,
                        ComparisonRefTable = null,
                        TempSlopeAvg = 5,
                        DilationAvgAndOutputInterval = 60,
                        CellCalibrationVersion = cellCalVersion,
                        ProbeCalibrationVersion = probeCalVersion
                    };

                    viewProperties = JsonConvert.SerializeObject(thermalExpansionViewProperties, jsonSerializerSettings);

                    break;
                }
                case "Magnetostriction":
                {
                    BaseViewContainer magnetostrictionViewProperties = new MagnetostrictionViewContainer
                    {
                        ViewName = "",
                        MagstrictAnalysisType = MagnetostrictionViewContainer.MagnetostrictionAnalysisType.Absolute,
                        SelectedMeasurementScans = selectedScans,
                        StreamDataAfterThisPoint = null,
                        BaselineTable = baseLineTable,
                        FieldSlopeAvg = 5,
                        DilationAvgAndOutputInterval = 60,
                        CellCalibrationVersion = cellCalVersion,
                        ProbeCalibrationVersion = probeCalVersion
                    };

                    viewProperties = JsonConvert.SerializeObject(magnetostrictionViewProperties, jsonSerializerSettings);
                    break;
                }
                // Unlike the other defaults, Raw Dilation fills in fixed cell and probe
                // calibration paths instead of null.
                case "Raw Dilation":
                {
                    BaseViewContainer rawDilationViewProperties = new RawDilationViewContainer
                    {
                        ViewName = "",
                        SelectedMeasurementScans = selectedScans,
                        StreamDataAfterThisPoint = null,

                        OffsetMode = OffsetMode.Set,
                        Offset = 0,
                        CellCalibrationVersion = @"C:\DalbeRel\Dilatometer\Calibrations\Cells\C123\versions\calibration_current.cfg",
                        ProbeCalibrationVersion = "C:\\DalbeRel\\Dilatometer\\Calibrations\\Probes\\P102\u000Bersions\\calibration_201600302-092343.cfg"
                    };

                    viewProperties = JsonConvert.SerializeObject(rawDilationViewProperties, jsonSerializerSettings);
                    break;
                }
                case "Merged":
                {
                    BaseViewContainer mergedViewProperties = new MergedViewContainer
                    {
                        ViewName = "",
                        ViewPathParams = new MergeData[0],
                        DatFilePathParams = new MergeData[0]
                    };

                    viewProperties = JsonConvert.SerializeObject(mergedViewProperties, jsonSerializerSettings);
                    break;
                }
            }
            // Each case serializes the container as its BaseViewContainer static type through the
            // converter.
            return viewProperties;
        }

        /// <summary>
        /// Returns the path of every stored view in list order, including views added by
        /// SetViewProperties.
        /// </summary>
        public string GetListOfViews(string projectPath)
        {
            Console.WriteLine("Called GetListOfViews(" + projectPath + ")");
            return JsonConvert.SerializeObject(_viewContainerList.Select(v => v.Path).ToList());
        }

        /// <summary>
        /// Copies the running-view entries whose Status is not "" into a new collection and returns
        /// them as JSON. _runViewList itself is not changed.
        /// </summary>
        public string GetRunningViews()
        {
            Console.WriteLine("Called GetRunningViews()");

            var viewStatusThatsRunning = new ObservableCollection<ViewStatus>();

            foreach (var viewItem in _runViewList)
            {
                // The comparison is ordinal against "", so an entry whose Status is null passes
                // this check and is returned.
                if (viewItem.Status != "")
                {
                    viewStatusThatsRunning.Add(viewItem);
                }
            }
            return
                JsonConvert.SerializeObject(viewStatusThatsRunning);
        }

        /// <summary>
        /// Looks up a view by exact path and serializes it through ViewRecordJsonConverter; an
        /// unknown path passes null to the serializer.
        /// </summary>
        public string GetViewProperties(string viewPath)
        {
            Console.WriteLine("Called GetViewProperties(" + viewPath + ")");


            var jsonSerializerSettings = new JsonSerializerSettings();
            jsonSerializerSettings.Converters.Clear();
            jsonSerializerSettings.Converters.Add(new ViewRecordJsonConverter());
            
            return
                JsonConvert.SerializeObject(_viewContainerList.Find(item => item.Path == viewPath), jsonSerializerSettings);
        }

        /// <summary>
        /// Marks every view with this path as "Running" and appends a matching ViewStatus to the
        /// running list. Calling it twice for one view adds two entries, and AbortView removes one
        /// per call. An unknown path changes nothing, and it always returns null.
        /// </summary>
        public string RunView(string viewPath, string streamingMode)
        {
            string currentTime = "";
            currentTime = "Running";

            // The loop does not stop after the first match, so every view sharing the path gets
            // its own running entry.
            foreach (var item in _viewContainerList)
            {
                if (item.Path == viewPath)
                {
                    item.RunStatus = currentTime;

                    var newViewStatus = new ViewStatus
                    {
                        ViewPath = item.Path,
                        FullStatus = item.RunStatus
                    };

                    // The new entry copies RunStatus into FullStatus, so it reads "Running".
                    _runViewList.Add(newViewStatus);
                }
            }

            return null;
        }

        /// <summary>
        /// Parses a view through ViewRecordJsonConverter, then adds it when viewpath is null or
        /// empty, or replaces the view with that path otherwise. It returns the new path only when
        /// adding. Updates, unknown paths and parse errors return "".
        /// </summary>
        public string SetViewProperties(string viewpath, string dictionaryOfViewProps)
        {
            Console.WriteLine("Called SetViewProperties(" + viewpath + ", " + dictionaryOfViewProps + ")");

            Console.WriteLine("....Unpacking Json....");


            BaseViewContainer view = new BaseViewContainer();
            
            string newPath = "";
            try
            {
                var jsonSerializerSettings = new JsonSerializerSettings();
                jsonSerializerSettings.Converters.Clear();
                jsonSerializerSettings.Converters.Add(new ViewRecordJsonConverter());

                // Deserializes as BaseViewContainer; the converter registered above decides the
                // concrete view type that gets stored.
                view = JsonConvert.DeserializeObject<BaseViewContainer>(dictionaryOfViewProps, jsonSerializerSettings);
                Console.WriteLine(view.ToString());
                Console.WriteLine("....End Unpacking Json....");

                // Add or update container to list
                if (string.IsNullOrEmpty(viewpath))
                {
                    // New container
                    newPath = @"C:\dalberel\Data\Projects\My First Project\views\" + view.ViewName;
                    // New views go in the fixed views folder plus ViewName, so two views with one
                    // name share a path and lookups return the first.
                    view.Path = newPath;
                    _viewContainerList.Add(view);
                }
                else
                {
                    // Existing container - assume everything is an update.
                    view.Path = viewpath;
                    // Throws InvalidOperationException for an unknown path; the general catch logs
                    // it and the method returns "".
                    var item = _viewContainerList.First(container1 => container1.Path == viewpath);
                    var index = _viewContainerList.IndexOf(item);
                    if (index != -1)
                    {
                        _viewContainerList[index] = view;
                    }
                }

            }
            catch (NotImplementedException e)
            {
                // NotImplementedException is rethrown rather than logged, so the caller sees it
                // while every other exception only produces a "" result.
                throw;
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }

            return newPath;
        }

        /// <summary>
        /// Parses the view only to log it and always returns the same three Conditional errors.
        /// </summary>
        public string ValidateViewProperties(string dictionaryOfViewProps)
        {
            Console.WriteLine("Called ValidateViewProperties(" + dictionaryOfViewProps + ")");


            Console.WriteLine("....Unpacking Json....");
            BaseViewContainer container = new BaseViewContainer();
            try
            {
                var jsonSerializerSettings = new JsonSerializerSettings();
                jsonSerializerSettings.Converters.Clear();
                jsonSerializerSettings.Converters.Add(new ViewRecordJsonConverter());

                container = JsonConvert.DeserializeObject<BaseViewContainer>(dictionaryOfViewProps, jsonSerializerSettings);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }

            List<DilatometerOptionController.ErrorMessage> errors = new List<DilatometerOptionController.ErrorMessage>
            {
                new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional),
                new DilatometerOptionController.ErrorMessage("Conditional Error 2", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional),
                new DilatometerOptionController.ErrorMessage("Conditional Error 3", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional)
            };

            return JsonConvert.SerializeObject(errors);
            
        }

        /// <summary>
        /// Fixed defaults: 350 high temperature and 4.5 low temperature.
        /// </summary>
        public string GetDefaultCalcCellConstParams()
        {
            Console.WriteLine("Called GetDefaultCalcCellConstParams()");
            var defaultCalcCellConstContainer = new CalcCellConstContainer
            {
               HighTemperature = 350,
               LowTemperature = 4.5
            };

            return JsonConvert.SerializeObject(defaultCalcCellConstContainer);
        }

        /// <summary>
        /// Parses and logs the parameters, then returns an empty error list, which serializes to
        /// "[]", even when parsing failed. GetCalcCellConstResults then reports progress on its own
        /// counter.
        /// </summary>
        public string CalcCellConstParams(string cellConstParmas)
        {
            Console.WriteLine("Called CalcCellConstParams(" + cellConstParmas + ")");


            Console.WriteLine("....Unpacking Json....");
            CalcCellConstContainer container = new CalcCellConstContainer();
            try
            {
                container = JsonConvert.DeserializeObject<CalcCellConstContainer>(cellConstParmas);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }


            List<DilatometerOptionController.ErrorMessage> errorMessages = new List<DilatometerOptionController.ErrorMessage>();
            return JsonConvert.SerializeObject(errorMessages);
        }

        /// <summary>
        /// Returns a dictionary with a fixed cell_constant of 3.14519, a null message and a
        /// run_status. run_status is "running" for ten calls and "complete" on the eleventh, after
        /// which the counter resets and the cycle repeats.
        /// </summary>
        public string GetCalcCellConstResults()
        {
            Console.WriteLine("Called GetCalcCellConstResults()");

            Dictionary<string, object> checkDictionary =
                new Dictionary<string, object> {{"cell_constant", 3.14519}, {"message", null}};

            // Example: with numTries at 0 through 9 each call answers "running" and increments it.
            // At 10 the call answers "complete" and sets it back to 0.
            if (numTries != 10)
            {
                checkDictionary["run_status"] = "running";
                numTries++;
            }
            else
            {
                checkDictionary["run_status"] = "complete";
                numTries = 0;
                
            }
            return JsonConvert.SerializeObject(checkDictionary);
        }

        /// <summary>
        /// Logs the parsed parameters and always returns one Conditional error.
        /// </summary>
        public string ValidateCalcCellConstParams(string cellConstParmas)
        {
            Console.WriteLine("Called ValidateCalcCellConstParams(" + cellConstParmas);

            Console.WriteLine("....Unpacking Json....");
            CalcCellConstContainer container = new CalcCellConstContainer();
            try
            {
                container = JsonConvert.DeserializeObject<CalcCellConstContainer>(cellConstParmas);
                Console.WriteLine(container.ToString());
                Console.WriteLine("....End Unpacking Json....");
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }


            List<DilatometerOptionController.ErrorMessage> errorMessages = new List<DilatometerOptionController.ErrorMessage>
            {
                new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional)
            };

            return JsonConvert.SerializeObject(errorMessages);
        }

        /// <summary>
        /// Returns the full cell calibration whose Path matches exactly. Unlike the Find-based
        /// getters, which return "null", it throws when nothing matches.
        /// </summary>
        public string GetCellCalibration(string cellCalibrationPath)
        {
            Console.WriteLine("Called GetCellCalibration(" + cellCalibrationPath + ")");
            //Serialize this into json so we can fool around decoding it!

            foreach (var calibrationContainer in _cellCalibrationContainerList)
            {
                if (cellCalibrationPath == calibrationContainer.Path)
                {
                    return JsonConvert.SerializeObject(calibrationContainer);
                }
            }

            // The ArgumentException propagates to the caller; no catch in this class handles it.
            throw new ArgumentException("Cannot find cell calibration for path: " + cellCalibrationPath);
        }

        /// <summary>
        /// Throws NotImplementedException for every call.
        /// </summary>
        public string GetCurrentCellCalibrationPath()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns cell calibration versions. With no filter it returns all of them. With a JSON
        /// array of region paths it returns only versions whose serial number is the cell of a
        /// sample set those regions use. Each version appears once, in the order first reached
        /// while walking regions, samples and versions.
        /// </summary>
        public string GetListOfCellCalibrations(string listOFRegionPaths)
        {

            Console.WriteLine("Called GetListOfCellCalibrations(" + listOFRegionPaths + ")");
            // The literal text "null" is handled here because it would otherwise deserialize to a
            // null list, and the List constructor below would throw ArgumentNullException.
            if (listOFRegionPaths == "null" || string.IsNullOrEmpty(listOFRegionPaths))
            {
                return JsonConvert.SerializeObject(_cellCalVersionContainerList);
            }

            // Invalid JSON throws here; no try/catch guards it, so the exception reaches the
            // caller.
            List<string> regionList = new List<string>(JsonConvert.DeserializeObject<List<string>>(listOFRegionPaths));

            List<CalibrationVersionsContainer> versionsContainerList = new List<CalibrationVersionsContainer>();
            // Example: ["...\regions\Temperature Scan 1"] leads to sample set 1, then to cell
            // C123, and returns the two C123 versions. Region paths that match nothing contribute
            // nothing.
            foreach (var path in regionList)
            {
                foreach (var measurementRegion in _measurementRegionContainerList)
                {
                    if (path == measurementRegion.Path)
                    {
                        var samplePath = measurementRegion.SamplePropertiesId;
                        foreach (var sampleCellProp in _sampleAndCellContainerList)
                        {
                            if (samplePath == sampleCellProp.Path)
                            {
                                foreach (var versionContainer in _cellCalVersionContainerList)
                                {
                                    if (versionContainer.SerialNumber == sampleCellProp.CellSerialNumber)
                                    {
                                        // Two regions on the same sample set reach the same
                                        // version objects, and this check keeps each one only
                                        // once.
                                        if (!versionsContainerList.Contains(versionContainer))
                                        {
                                            versionsContainerList.Add(versionContainer);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // An empty filter result serializes as "[]".
            return JsonConvert.SerializeObject(versionsContainerList);
        }

        /// <summary>
        /// Collects each distinct cell serial number once, in first-seen order; the seeded data
        /// gives ["C123","C124"].
        /// </summary>
        public string GetListOfCells()
        {
            Console.WriteLine("Called GetListOfCells()");

            List<string> cellList = new List<string>();

            foreach (var cell in _cellCalibrationContainerList)
            {
                if (!cellList.Contains(cell.SerialNumber))
                {
                   cellList.Add(cell.SerialNumber); 
                }
            }

            return JsonConvert.SerializeObject(cellList);
        }

        /// <summary>
        /// Parses and logs the calibration, then shows a confirmation box; no list is changed. It
        /// returns one Conditional error whether or not parsing succeeded.
        /// </summary>
        public string SetCellCalibration(string cellCalibrationParams)
        {
            Console.WriteLine("Called SetCellCalibration(" + cellCalibrationParams + ")");


            Console.WriteLine("....Unpacking Json....");
            CellCalibrationContainer container = new CellCalibrationContainer();
            try
            {
                // A failed parse jumps to the catch, so the confirmation box appears only for
                // parsable JSON.
                container = JsonConvert.DeserializeObject<CellCalibrationContainer>(cellCalibrationParams);
                Console.WriteLine(cellCalibrationParams.ToString());
                Console.WriteLine("....End Unpacking Json....");

                string newMessage = "You successfully set the new cell calibration. Sadly, the simulator is still under construction and doesn't do anything...\n\nBut clap yourself on the back anyway!";

                MsgBox failIdMsgBox = new MsgBox("HOORAY!");
                failIdMsgBox.Show(newMessage, MessageBoxButton.OK,
                                               MessageBoxImage.Asterisk);
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }
            // Built outside the try, so the result is identical on success and on failure.
            List<DilatometerOptionController.ErrorMessage> errList = new List<DilatometerOptionController.ErrorMessage>();
            errList.Add(new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional));
            return JsonConvert.SerializeObject(errList);
        }

        /// <summary>
        /// Throws NotImplementedException for every call.
        /// </summary>
        public string GetCurrentProbeCalibrationPath()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Probe counterpart of GetListOfCellCalibrations. It follows regions to their sample sets
        /// and keeps the versions whose serial number equals the sample's ProbeSerialNumber, each
        /// once.
        /// </summary>
        public string GetListOfProbeCalibrations(string listOFRegionPaths)
        {
            Console.WriteLine("Called GetListOfCellCalibrations(" + listOFRegionPaths + ")");
            if (listOFRegionPaths == "null" || string.IsNullOrEmpty(listOFRegionPaths))
            {
                return JsonConvert.SerializeObject(_probeCalVersionContainerList);
            }

            // The same "null" literal and empty-string guard above protects this constructor.
            // Invalid JSON throws to the caller.
            List<string> regionList = new List<string>(JsonConvert.DeserializeObject<List<string>>(listOFRegionPaths));

            List<CalibrationVersionsContainer> versionsContainerList = new List<CalibrationVersionsContainer>();
            foreach (var path in regionList)
            {
                foreach (var measurementRegion in _measurementRegionContainerList)
                {
                    if (path == measurementRegion.Path)
                    {
                        var samplePath = measurementRegion.SamplePropertiesId;
                        foreach (var sampleCellProp in _sampleAndCellContainerList)
                        {
                            if (samplePath == sampleCellProp.Path)
                            {
                                foreach (var versionContainer in _probeCalVersionContainerList)
                                {
                                    if (versionContainer.SerialNumber == sampleCellProp.ProbeSerialNumber)
                                    {

                                        if (!versionsContainerList.Contains(versionContainer))
                                        {
                                            versionsContainerList.Add(versionContainer);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

            return JsonConvert.SerializeObject(versionsContainerList);
        }

        /// <summary>
        /// Collects distinct probe serial numbers in first-seen order; the seeded data gives
        /// ["P102"].
        /// </summary>
        public string GetListOfProbes()
        {
            Console.WriteLine("Called GetListOfProbes()");

            List<string> probeList = new List<string>();

            foreach (var probe in _probeCalibrationContainerList)
            {
                if (!probeList.Contains(probe.SerialNumber))
                {
                    probeList.Add(probe.SerialNumber);
                }
            }

            return JsonConvert.SerializeObject(probeList);
        }

        /// <summary>
        /// Returns the full probe calibration whose Path matches exactly, and throws
        /// ArgumentException when none does.
        /// </summary>
        public string GetProbeCalibration(string probeCalibrationPath)
        {
            Console.WriteLine("Called GetProbeCalibration(" + probeCalibrationPath + ")");
            //Serialize this into json so we can fool around decoding it!

            foreach (var calibrationContainer in _probeCalibrationContainerList)
            {
                if (probeCalibrationPath == calibrationContainer.Path)
                {
                    return JsonConvert.SerializeObject(calibrationContainer);
                }
            }

            throw new ArgumentException("Cannot find probe calibration for path: " + probeCalibrationPath);
        }

        /// <summary>
        /// Like SetCellCalibration: parses and logs the payload, shows a confirmation box on
        /// success, stores nothing, and returns one Conditional error.
        /// </summary>
        public string SetProbeCalibration(string probeCalibrationParams)
        {
            Console.WriteLine("Called SetProbeCalibration(" + probeCalibrationParams + ")");


            Console.WriteLine("....Unpacking Json....");
            ProbeCalibrationContainer container = new ProbeCalibrationContainer();
            try
            {
                container = JsonConvert.DeserializeObject<ProbeCalibrationContainer>(probeCalibrationParams);
                Console.WriteLine(probeCalibrationParams.ToString());
                Console.WriteLine("....End Unpacking Json....");

                string newMessage = "You successfully set the new probe calibration. Sadly, the simulator is still under construction and doesn't do anything...\n\nBut clap yourself on the back anyway!";

                MsgBox failIdMsgBox = new MsgBox("HOORAY!");
                failIdMsgBox.Show(newMessage, MessageBoxButton.OK,
                                               MessageBoxImage.Asterisk);
            }
            catch (Exception e)
            {
                Console.WriteLine("!!!!ERROR Unpacking Json!!!!");
            }
            List<DilatometerOptionController.ErrorMessage> errList = new List<DilatometerOptionController.ErrorMessage>();
            errList.Add(new DilatometerOptionController.ErrorMessage("Conditional Error 1", DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional));
            return JsonConvert.SerializeObject(errList);
        }

        /// <summary>
        /// Exact match on the table identifier, such as "CuTable.dat"; an unknown identifier yields
        /// "null".
        /// </summary>
        public string GetReferenceTable(string referencePath)
        {
            Console.WriteLine("Called GetReferenceTable(" + referencePath + ")");

            return JsonConvert.SerializeObject(_stdRefTableContainerList.Find(item => item.Path == referencePath));
        }

        /// <summary>
        /// Returns a JSON list of objects with "description" and "path" keys, one per reference
        /// table in seeded order.
        /// </summary>
        public string GetListOfReferenceTables()
        {
            Console.WriteLine("Called GetListOfReferenceTables()");

            List<Dictionary<string, string>> returnDictionary = new List<Dictionary<string, string>>();

            foreach (var refTableContainer in _stdRefTableContainerList)
            {
                var newDictionary = new Dictionary<string, string>();
                newDictionary["description"] = refTableContainer.Description;
                newDictionary["path"] = refTableContainer.Path;
                returnDictionary.Add(newDictionary);
            }
            return JsonConvert.SerializeObject(returnDictionary);
        }

        /// <summary>
        /// Sets the chamber state that GetChamberStatus and GetLastStatusRecord report, and returns
        /// "".
        /// </summary>
        public string CloseChamber()
        {
            _chamberStatus = "closed";
            return "";
        }

        /// <summary>
        /// Returns an object with "Chamber" ("open" or "closed") and "Temperature" ("notRoomTemp"
        /// until GoToRoomTemperature has run, then "atRoomTemp").
        /// </summary>
        public string GetChamberStatus()
        {
            Dictionary<string, string> boxValues = new Dictionary<string, string>();
            boxValues["Chamber"] = _chamberStatus;
            boxValues["Temperature"] = _tempStatusForGetChamberStatusMethod;

            return JsonConvert.SerializeObject(boxValues);
        }

        /// <summary>
        /// Builds one status record whose values vary slightly on each call because the
        /// trigonometric terms use DateTime.Now.Ticks as the angle. Base and cell temperatures are
        /// stored as strings, while field and the two imbalances are stored as JSON numbers.
        /// </summary>
        public string GetLastStatusRecord(double maxAgeInSecs)
        {
            Dictionary<string, object> recordDic = new Dictionary<string, object>();

            // _currentTemperature is a member variable that changes during the test

            double baseTemp = (_currentTemperature  + Math.Sin(6.28 * DateTime.Now.Ticks) / 100);
            // Sine divided by 100 keeps the base temperature within ±0.01 of _currentTemperature;
            // at 200 K it reads between 199.99 and 200.01.
            recordDic.Add("base_temperature", baseTemp.ToString());

            string baseTempStatus = "stable";
            recordDic.Add("base_temperature_status", baseTempStatus);

            string chamberStat = _chamberStatus;
            recordDic.Add("chamber_status", chamberStat);

            string probeStat = "Plugged-in";
            recordDic.Add("probe_status", probeStat);

            // Cosine keeps the cell temperature between 98 and 100; it is also stored as a string.
            double cellTemp = 99.0 + Math.Cos((6.28 * DateTime.Now.Ticks));
            recordDic.Add("cell_temperature", cellTemp.ToString());

            // Unlike the sine and cosine terms, the tangent term has no fixed bound, so this value
            // can land far from 10000.
            double field = 10000 + Math.Tan(6.28 * DateTime.Now.Ticks);
            recordDic.Add("field", field);

            // These imbalances stay within ±0.1 of 1234567.1 and within ±1.0 of 1234.1,
            // respectively.
            double fracImb = 1234567.1 + 0.1 * Math.Sin(6.28 * DateTime.Now.Ticks);
            recordDic.Add("fractional_imbalance", fracImb);

            double linImb = 1234.1 + 1.0 * Math.Sin(6.28 * DateTime.Now.Ticks);
            recordDic.Add("linear_imbalance", linImb);

            string pidMode = "Standard";
            recordDic.Add("pid_mode", pidMode);

            return JsonConvert.SerializeObject(recordDic);
        }

        /// <summary>
        /// Blocks the calling thread for about five seconds while it moves the temperature to 300
        /// in five equal steps. Afterwards it marks the chamber temperature as at room temperature.
        /// </summary>
        public string GoToRoomTemperature()
        {

            // Example: from the starting 200 K the gap is 100 K, so each step adds 20 K and the
            // loop ends at 300 K. If the temperature is already 300 K, each step adds 0.
            double targetTemp = 300 - _currentTemperature;
            double tempChange = targetTemp/5;
            // The one-second sleep between steps lets status polls from other threads see
            // intermediate temperatures.
            for (int i = 0; i < 5; i++)
            {
                _currentTemperature += tempChange;
                System.Threading.Thread.Sleep(1000);
            }
            // Set after the loop, so GetChamberStatus reports "atRoomTemp" only once the ramp has
            // finished.
            _tempStatusForGetChamberStatusMethod = "atRoomTemp";
            return "";
        }

        /// <summary>
        /// Sets the chamber to "open" and returns "".
        /// </summary>
        public string OpenChamber()
        {
            _chamberStatus = "open";
            return "";
        }

        /// <summary>
        /// Returns a JSON list of two passing test results whose first message quotes the current
        /// temperature.
        /// </summary>
        public string RunCellAndProbeTest()
        {

            List<CellAndProbeTestResult> resultList = new List<CellAndProbeTestResult>();

            bool pass = true;

            // pass is set to true just above, so the passing branch is taken.
            if (pass)
            {
                // The reported probe temperature is the system temperature plus 0.00012 K, which
                // keeps it within the 1.0% the message mentions.
                var changeInTemp = _currentTemperature + 0.00012;
                var testResult = new CellAndProbeTestResult
                {
                    Dispostion = Disposition.pass,
                    Message = "The difference between probe temperature (" + changeInTemp + "K) and system temperature (" + _currentTemperature + "K) is less than 1.0%"
                };

                resultList.Add(testResult);

                var testResult2 = new CellAndProbeTestResult
                {
                    Dispostion = Disposition.pass,
                    Message = "The magnitude of imbalance (9876 ppm) is less than 17600 ppm"
                };
                resultList.Add(testResult2);

                return JsonConvert.SerializeObject(resultList);
            }
            else
            {
                List<DilatometerOptionController.ErrorMessage> result = new List<DilatometerOptionController.ErrorMessage>();
                result.Add(new DilatometerOptionController.ErrorMessage("Fatal error encountered while running the cell and probe test", DilatometerOptionController.ErrorMessage.ErrorSeverity.Fatal));
                return JsonConvert.SerializeObject(result);
            }
        }

        /// <summary>
        /// Throws NotImplementedException for every call.
        /// </summary>
        public string GetTemperatureSmoothingTypes()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Discards the message without writing or storing anything.
        /// </summary>
        public void LogError(string errorMessage)
        {
        }

        /// <summary>
        /// Returns an empty error list, which serializes to "[]"; no state is changed.
        /// </summary>
        public string Shutdown()
        {
            List<DilatometerOptionController.ErrorMessage> result = new List<DilatometerOptionController.ErrorMessage>();
            return JsonConvert.SerializeObject(result);
        }
    }
}
