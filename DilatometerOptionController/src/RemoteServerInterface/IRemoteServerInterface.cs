/*
 * Declares the single contract that the remoting server implements and its clients call, so
 * changing a signature here means changing the implementing class and every caller together. Every
 * member but LogError replies with a string, and every argument but GetLastStatusRecord's age
 * limit is a string, so structured values cross the boundary only as text both sides must parse
 * the same way. Members come in families per project item (list, get, validate, set), and each of
 * the three scan kinds has a default, a validate and a start call.
 */
namespace RemoteServerInterface
{
    /// <summary>
    /// The remoting contract of the dilatometer option controller: the server
    /// (DilatometerOptionController.Remoting.RemoteServerInterface, well-known as "RemoteServerInterface"
    /// on tcp port 9988) implements it; the COM adapter and DilGui call it through a proxy.
    /// Arguments and replies are JSON text unless a reply is a plain path.
    /// </summary>
    public interface IRemoteServerInterface
    {
        string GetRecentProjects();
        string CreateNewProject(string emptyFolderPath);
        string CloseProject();
        string OpenProject(string folderPath);
        string GetCurrentProjectPath();
        string GetListOfSampleCellProperties();
        string GetSampleCellProperties(string sampleCellPath);
        string GetCurrentSampleCellPath();
        /// <summary>
        /// Takes only the values, not a cell path, so the check cannot depend on which sample cell
        /// they would be set on; the region validator below works the same way.
        /// </summary>
        string ValidateSampleCellProperties(string dictionaryOfFieldValues);
        string SetSampleCellProperties(string sampleCellPath, string dictionaryOfFieldValues);
        string GetListOfMeasurementRegions();
        string GetMeasurementRegionProperties(string regionPath);
        string ValidateMeasurementRegionProperties(string dictionaryOfProperties);
        string SetMeasurementRegionProperties(string regionPath, string dictionaryOfProperties);
        string GetDefaultScanTParams();
        string GetDefaultScanHParams();
        string GetDefaultContinuousScanParams();
        string ValidateScanTParams(string dictOfParams);
        string StartScanT(string dictOfParams);
        string ValidateScanHParams(string dictOfParams);
        string StartScanH(string dictOfParams);
        string ValidateContinuousScanParams(string dictOfParams);
        string StartContinuousScan(string dictOfParams);
        string GetMeasurementStatus();
        string AbortMeasurement();
        string GetListOfBaselineTables();
        string GetBaselineTable(string baselinePath);
        string GetDirectoryOfBaselineFiles(string projectPath);
        string GetBaselineTableFromFile(string filePath);
        string ImportBaselineTable(string tablePath);
        /// <summary>
        /// Unlike the sample cell and region validators, this one takes the table path as well as
        /// the values, the same pair SetBaselineTable takes.
        /// </summary>
        string ValidateBaselineTable(string baselinePath, string dictionaryOfBaselineProps);
        string SetBaselineTable(string baselinePath, string dictionaryOfBaselineProps);
        string SaveBaselineTableToMVFile(string baselinePath, string datafilePath);
        /// <summary>
        /// Takes the table properties in addition to the path, which SaveBaselineTableToMVFile does
        /// not.
        /// </summary>
        string SaveBaselineInterpolatedTableToMVFile(string baselinePath, string dictionaryOfBaselineProps, string datafilePath);
        string GetDefaultGenerateBaselineParams(string typeTorH);
        string ValidateGenerateBaselineTable(string baselinePath, string parms);
        string GenerateBaselineTable(string baselinePath, string baselineGenerateParams);
        string GetGeneratingBaselineTables();
        string GetListOfViews(string projectPath);
        string GetDefaultViewProperties(string type);
        string GetViewProperties(string viewPath);
        string ValidateViewProperties(string dictionaryOfViewProps);
        string SetViewProperties(string path, string dictionaryOfViewProps);
        string GetRunningViews();
        string AbortView(string viewPath);
        string RunView(string viewPath, string streamingMode);
        string GetListOfCells();
        string GetDefaultCalcCellConstParams();
        string ValidateCalcCellConstParams(string dictionaryOfCellConstParmas);
        string CalcCellConstParams(string dictionaryOfCellConstParmas);
        string GetCalcCellConstResults();
        /// <summary>
        /// The region paths arrive as one string, so a caller encodes the whole list; the probe
        /// calibration list below takes the same form.
        /// </summary>
        string GetListOfCellCalibrations(string listOfRegionPaths);
        string GetCellCalibration(string cellCalibrationPath);
        string GetCurrentCellCalibrationPath();
        string SetCellCalibration(string dictionaryOfCellCalibrationParams);
        string GetListOfProbes();
        string GetListOfProbeCalibrations(string listOfRegionPaths);
        string GetProbeCalibration(string probeCalibrationPath);
        string GetCurrentProbeCalibrationPath();
        string SetProbeCalibration(string dictionaryOfProbeCalibrationParams);
        string GetListOfReferenceTables();
        string GetReferenceTable(string referencePath);
        /// <summary>
        /// The only argument that is not text: an age limit in seconds, passed as a double.
        /// </summary>
        string GetLastStatusRecord(double maxAgeInSecs);
        string GetChamberStatus();
        string CloseChamber();
        string OpenChamber();
        string GoToRoomTemperature();
        string RunCellAndProbeTest();
        string GetTemperatureSmoothingTypes();
        string Shutdown();
        /// <summary>
        /// The only member with no reply, so a caller gets no text back to confirm the message was
        /// logged.
        /// </summary>
        void LogError(string errorMessage);
    }
}
