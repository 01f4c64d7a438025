/*
 * Declares the IDispatch-only COM contract through which a client reaches the adapter's
 * operations: projects, sample cells, measurement regions, scans, baselines, views, cell and probe
 * calibrations, reference tables, chamber control and shutdown. Structured data crosses the
 * boundary as plain strings, so the only parameter and return types are string, bool, double and
 * void. A caller must serialize each dictionary-named argument into text that the implementing
 * class parses.
 */
using System;
using System.Runtime.InteropServices;
using RemoteServerInterface;


namespace DilatometerCOMAdapter
{
    /// <summary>
    /// The Guid fixes this interface's IID. Changing it makes clients registered against the old
    /// IID fail to find the interface. InterfaceIsIDispatch exposes the members only through
    /// IDispatch, so late-bound clients resolve each name to the DispId declared beside it and
    /// invoke by that number.
    /// </summary>
    [Guid("4E6B22A6-72AF-4CA0-8D3E-F7A5F1566A8A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICOMRemotingAdapter
    {
        /// <summary>
        /// DispIds run from 1 to 70 with no gaps or repeats. A client that cached an id calls by
        /// number, so renumbering or reusing an id silently routes its calls to a different method.
        /// New members should take the next free id.
        /// </summary>
        [DispId(1)]
        string GetRecentProjects();

        [DispId(2)]
        void CreateNewProject(string emptyFolderPath);

        [DispId(3)]
        void CloseProject();

        [DispId(4)]
        string OpenProject(string folderPath);

        [DispId(5)]
        string GetCurrentProjectPath();

        [DispId(6)]
        string GetListOfSampleCellProperties();

        [DispId(7)]
        string GetSampleCellProperties(string sampleCellPath);

        [DispId(8)]
        string GetCurrentSampleCellPath();

        /// <summary>
        /// Each Validate/Set pair takes the same kind of serialized property text. Here the
        /// validate form returns a string and SetSampleCellProperties returns nothing, so a client
        /// can check input before committing it.
        /// </summary>
        [DispId(9)]
        string ValidateSampleCellProperties(string dictionaryOfFieldValues);

        [DispId(10)]
        void SetSampleCellProperties(string sampleCellPath, string dictionaryOfFieldValues);

        [DispId(11)]
        string GetListOfMeasurementRegions();

        [DispId(12)]
        string GetMeasurementRegionProperties(string regionPath);

        [DispId(13)]
        string ValidateMeasurementRegionProperties(string dictionaryOfProperties);

        /// <summary>
        /// This is the contract's only bool parameter. Over IDispatch it travels as a VARIANT_BOOL,
        /// so script clients pass their native true or false.
        /// </summary>
        [DispId(14)]
        void SetMeasurementRegionProperties(string regionPath, bool isUserDefined, string dictionaryOfProperties);

        [DispId(15)]
        string GetDefaultScanTParams();

        [DispId(16)]
        string GetDefaultScanHParams();

        [DispId(17)]
        string GetDefaultContinuousScanParams();

        [DispId(18)]
        string ValidateScanTParams(string dictOfParams);

        [DispId(19)]
        void StartScanT(string dictOfParams);

        [DispId(20)]
        string ValidateScanHParams(string dictOfParams);

        [DispId(21)]
        void StartScanH(string dictOfParams);

        [DispId(22)]
        string ValidateContinuousScanParams(string dictOfParams);

        [DispId(23)]
        void StartContinuousScan(string dictOfParams);

        [DispId(24)]
        string GetMeasurementStatus();

        [DispId(25)]
        void AbortMeasurement();

        [DispId(26)]
        string GetListOfBaselineTables();

        [DispId(27)]
        string GetBaselineTable(string baselinePath);

        [DispId(28)]
        string GetDirectoryOfBaselineFiles(string projectPath);

        [DispId(29)]
        string GetBaselineTableFromFile(string filePath);

        [DispId(30)]
        void ImportBaselineTable(string tableName);

        [DispId(31)]
        string ValidateBaselineTable(string baselinePath, string dictionaryOfBaselineProps);

        /// <summary>
        /// Unlike the other Set methods, SetBaselineTable returns a string, so late-bound callers
        /// should read its result rather than treat it as a plain command.
        /// </summary>
        [DispId(32)]
        string SetBaselineTable(string baselinePath, string dictionaryOfBaselineProps);

        [DispId(33)]
        void SaveBaselineTableToMVFile(string baselinePath, string datafilePath);

        [DispId(34)]
        void SaveBaselineInterpolatedTableToMVFile(string baselinePath, string dictionaryOfBaselineProps, string datafilePath);

        [DispId(35)]
        string GetDefaultGenerateBaselineParams(string typeTorH);

        [DispId(36)]
        string ValidateGenerateBaselineTable(string baselinePath, string baselineGenerateParams);

        [DispId(37)]
        string GenerateBaselineTable(string baselinePath, string baselineGenerateParams);

        [DispId(38)]
        string GetGeneratingBaselineTables();

        [DispId(39)]
        string GetListOfViews(string projectPath);

        [DispId(40)]
        string GetDefaultViewProperties(string type);

        [DispId(41)]
        string GetViewProperties(string viewPath);

        [DispId(42)]
        string ValidateViewProperties(string dictionaryOfViewProps);

        [DispId(43)]
        void SetViewProperties(string path, string dictionaryOfViewProps);

        [DispId(44)]
        string GetRunningViews();

        [DispId(45)]
        void AbortView(string viewPath);

        [DispId(46)]
        void RunView(string viewPath, string streamingMode);

        [DispId(47)]
        string GetListOfCells();

        [DispId(48)]
        string GetDefaultCalcCellConstParams();

        [DispId(49)]
        string ValidateCalcCellConstParams(string dictionaryOfCellConstParmas);

        [DispId(50)]
        string CalcCellConstParams(string dictionaryOfCellConstParmas);

        [DispId(51)]
        string GetCalcCellConstResults();

        [DispId(52)]
        string GetListOfCellCalibrations(string listOFRegionPaths);

        [DispId(53)]
        string GetCellCalibration(string cellCalibrationPath);
        
        [DispId(54)]
        string GetCurrentCellCalibrationPath();

        [DispId(55)]
        void SetCellCalibration(string dictionaryOfCellCalibrationParams);

        [DispId(56)]
        string GetListOfProbes();

        [DispId(57)]
        string GetListOfProbeCalibrations(string listOFRegionPaths);

        [DispId(58)]
        string GetProbeCalibration(string probeCalibrationPath);

        [DispId(59)]
        string GetCurrentProbeCalibrationPath();

        [DispId(60)]
        void SetProbeCalibration(string dictionaryOfProbeCalibrationParams);

        [DispId(61)]
        string GetListOfReferenceTables();

        [DispId(62)]
        string GetReferenceTable(string referencePath);

        /// <summary>
        /// The name is spelled as it stands, and late-bound clients bind by that exact spelling, so
        /// changing it breaks them. The double is the only numeric parameter and travels as VT_R8.
        /// </summary>
        [DispId(63)]
        string GetLastStatusREcord(double maxAgeInSecs);

        [DispId(64)]
        string GetChamberStatus();

        [DispId(65)]
        void CloseChamber();

        [DispId(66)]
        void OpenChamber();

        [DispId(67)]
        void GoToRoomTemperature();

        [DispId(68)]
        string RunCellAndProbeTest();

        [DispId(69)]
        string GetTemperatureSmoothingTypes();

        /// <summary>
        /// Shutdown returns a string, while the other chamber commands above it return nothing.
        /// </summary>
        [DispId(70)]
        string Shutdown();
    }
}
