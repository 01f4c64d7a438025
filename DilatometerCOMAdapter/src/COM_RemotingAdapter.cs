/*
 * Makes the option controller's remote interface available to COM clients such as scripts. The
 * constructor connects once per AppDomain to a remoting proxy; after that, each method passes its
 * string arguments to the proxy and returns its string reply. The data travels both ways as JSON
 * text that this class neither reads nor checks, except in GetDefaultScanTParams. Several calls
 * whose replies DocCommunicator reads as errors are exposed here as void, so those replies never
 * reach the COM client. Any instance may be created first, and later instances reuse the shared
 * proxy.
 */
using System;
using Newtonsoft.Json;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using RemoteServerInterface;
using System.Runtime.InteropServices;


namespace DilatometerCOMAdapter
{
    /// <summary>
    /// COM class exposed only through ICOMRemotingAdapter. ClassInterfaceType.None generates no
    /// class interface, so scripts reach members through IDispatch using the DispIds declared
    /// there. The Guid and ProgId are the registered identity; changing either breaks existing
    /// registrations and any script that creates the object by ProgId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6A42EC54-EE67-484F-A1C0-25BF045325E0")]
    [ComVisible(true)]
    [ProgId("DilatometerCOMAdapter.COMRemotingAdapter")]
    public class COM_RemotingAdapter : ICOMRemotingAdapter
    {

        /// <summary>
        /// Static, so every adapter instance created in this AppDomain forwards through one shared
        /// remoting proxy.
        /// </summary>
        static RemoteServerInterface.IRemoteServerInterface controller;
        /// <summary>
        /// Guards the one-time channel and proxy setup below; it becomes true only after GetObject
        /// returns.
        /// </summary>
        static bool initialized = false;

        /// <summary>
        /// After setup, every method forwards to controller and returns the server's result
        /// unchanged. Exceptions thrown on the server travel back through the proxy and reach the
        /// COM client as a failed call.
        /// </summary>
        public COM_RemotingAdapter() {
            if (!initialized) {
                // Mono cannot secure a tcp channel; elsewhere the channel stays secured.
                ChannelServices.RegisterChannel(new TcpClientChannel("COM", null), Type.GetType("Mono.Runtime") == null);
                // An exception from GetObject or from the cast is caught and ignored, leaving
                // initialized false and controller null, so the constructor still returns
                // normally.
                try {
                    // GetObject builds a transparent proxy without contacting the server, so an
                    // unreachable server does not fail here; it shows up on the first forwarded
                    // call instead. The server must expose the interface at this object URI on
                    // localhost port 9988.
                    COM_RemotingAdapter.controller = (RemoteServerInterface.IRemoteServerInterface)Activator.GetObject(typeof(RemoteServerInterface.IRemoteServerInterface), "tcp://localhost:9988/RemoteServerInterface");
                    initialized = true;
                }
                catch (Exception) {

                }
            }
         }

        /// <summary>
        /// If setup failed, controller is null, and this call, like every forwarding call below,
        /// throws NullReferenceException back to the COM client.
        /// </summary>
        public string GetRecentProjects() {
            return COM_RemotingAdapter.controller.GetRecentProjects();
        }

        /// <summary>
        /// Declared void here, so the reply that DocCommunicator reads as errors for this call is
        /// dropped, and a COM client learns of a problem only through an exception.
        /// </summary>
        public void CreateNewProject(string emptyFolderPath) {
            COM_RemotingAdapter.controller.CreateNewProject(emptyFolderPath);
        }

        public void CloseProject() {
            COM_RemotingAdapter.controller.CloseProject();
        }

        /// <summary>
        /// Unlike CreateNewProject and CloseProject, this one returns the reply text, which
        /// DocCommunicator reads as a list of errors.
        /// </summary>
        public string OpenProject(string folderPath) {
            return COM_RemotingAdapter.controller.OpenProject(folderPath);
        }

        public string GetCurrentProjectPath() {
            return COM_RemotingAdapter.controller.GetCurrentProjectPath();
        }

        public string GetListOfSampleCellProperties() {
            return COM_RemotingAdapter.controller.GetListOfSampleCellProperties();
        }

        public string GetSampleCellProperties(string sampleCellPath) {
            return COM_RemotingAdapter.controller.GetSampleCellProperties(sampleCellPath);
        }

        public string GetCurrentSampleCellPath() {
            return COM_RemotingAdapter.controller.GetCurrentSampleCellPath();
        }

        /// <summary>
        /// Takes all the properties as one JSON text and returns the server's validation reply; the
        /// text is passed through without parsing.
        /// </summary>
        public string ValidateSampleCellProperties(string dictionaryOfFieldValues) {
            return COM_RemotingAdapter.controller.ValidateSampleCellProperties(dictionaryOfFieldValues);
        }

        /// <summary>
        /// Declared void, so the reply text that DocCommunicator.SetSampleCellProperties returns to
        /// its caller is dropped here.
        /// </summary>
        public void SetSampleCellProperties(string sampleCellPath, string dictionaryOfFieldValues) {
            COM_RemotingAdapter.controller.SetSampleCellProperties(sampleCellPath, dictionaryOfFieldValues);
        }

        /// <summary>
        /// Returns the region paths as JSON text, which DocCommunicator reads into a list of
        /// strings.
        /// </summary>
        public string GetListOfMeasurementRegions()
        {
            return COM_RemotingAdapter.controller.GetListOfMeasurementRegions();
        }

        public string GetMeasurementRegionProperties(string regionPath)
        {
            return COM_RemotingAdapter.controller.GetMeasurementRegionProperties(regionPath);
        }

        public string ValidateMeasurementRegionProperties(string dictionaryOfProperties)
        {
            return COM_RemotingAdapter.controller.ValidateMeasurementRegionProperties(dictionaryOfProperties);
        }

        public void SetMeasurementRegionProperties(string regionPath, bool isUserDefined, string dictionaryOfProperties)
        {
            COM_RemotingAdapter.controller.SetMeasurementRegionProperties(regionPath, dictionaryOfProperties);
        }

        /// <summary>
        /// Unlike every other method here, the result goes through JsonConvert.SerializeObject, so
        /// the client always gets JSON text. A server value that is already a string arrives quoted
        /// and escaped: abc becomes "abc".
        /// </summary>
        public string GetDefaultScanTParams()
        {
            return JsonConvert.SerializeObject(COM_RemotingAdapter.controller.GetDefaultScanTParams());
        }

        public string GetDefaultScanHParams()
        {
            // Returns the reply unchanged, so unlike GetDefaultScanTParams the JSON text is not
            // serialized a second time.
            return COM_RemotingAdapter.controller.GetDefaultScanHParams();
        }

        public string GetDefaultContinuousScanParams()
        {
            return COM_RemotingAdapter.controller.GetDefaultContinuousScanParams();
        }

        public string ValidateScanTParams(string dictOfParams)
        {
            return COM_RemotingAdapter.controller.ValidateScanTParams(dictOfParams);
        }

        /// <summary>
        /// Declared void, so the error reply that DocCommunicator.StartScanT reads never reaches a
        /// COM client; ValidateScanTParams is the call that returns those errors.
        /// </summary>
        public void StartScanT(string dictOfParams)
        {
            COM_RemotingAdapter.controller.StartScanT(dictOfParams);
        }

        public string ValidateScanHParams(string dictOfParams)
        {
            return COM_RemotingAdapter.controller.ValidateScanHParams(dictOfParams);
        }

        public void StartScanH(string dictOfParams)
        {
            COM_RemotingAdapter.controller.StartScanH(dictOfParams);
        }

        public string ValidateContinuousScanParams(string dictOfParams)
        {
            return COM_RemotingAdapter.controller.ValidateContinuousScanParams(dictOfParams);
        }

        public void StartContinuousScan(string dictOfParams)
        {
            COM_RemotingAdapter.controller.StartContinuousScan(dictOfParams);
        }

        public string GetMeasurementStatus()
        {
            return COM_RemotingAdapter.controller.GetMeasurementStatus();
        }

        /// <summary>
        /// Declared void, so a COM client cannot tell whether the abort was accepted, except when
        /// an exception is thrown.
        /// </summary>
        public void AbortMeasurement()
        {
            COM_RemotingAdapter.controller.AbortMeasurement();
        }

        public string GetListOfBaselineTables() {
            return COM_RemotingAdapter.controller.GetListOfBaselineTables();
        }

        public string GetBaselineTable(string baselinePath) {
            return COM_RemotingAdapter.controller.GetBaselineTable(baselinePath);
        }

        public string GetDirectoryOfBaselineFiles(string projectPath) {
            return COM_RemotingAdapter.controller.GetDirectoryOfBaselineFiles(projectPath);
        }

        public string GetBaselineTableFromFile(string filePath) {
            return COM_RemotingAdapter.controller.GetBaselineTableFromFile(filePath);
        }

        /// <summary>
        /// Declared void, so the import's error reply is dropped.
        /// </summary>
        public void ImportBaselineTable(string tableName) {
            COM_RemotingAdapter.controller.ImportBaselineTable(tableName);
        }

        public string ValidateBaselineTable(string baselinePath, string dictionaryOfBaselineProps) {
            return COM_RemotingAdapter.controller.ValidateBaselineTable(baselinePath, dictionaryOfBaselineProps);
        }

        /// <summary>
        /// Unlike SetSampleCellProperties and SetViewProperties, this set call returns the server's
        /// reply.
        /// </summary>
        public string SetBaselineTable(string baselinePath, string dictionaryOfBaselineProps) {
            return COM_RemotingAdapter.controller.SetBaselineTable(baselinePath, dictionaryOfBaselineProps);
        }

        public void SaveBaselineTableToMVFile(string baselinePath, string datafilePath) {
            COM_RemotingAdapter.controller.SaveBaselineTableToMVFile(baselinePath, datafilePath);
        }

        /// <summary>
        /// dictionaryOfBaselineProps carries the interpolation parameters that DocCommunicator
        /// serializes from a BaselineInterpolationParamsContainer.
        /// </summary>
        public void SaveBaselineInterpolatedTableToMVFile(string baselinePath, string dictionaryOfBaselineProps, string datafilePath) {
            COM_RemotingAdapter.controller.SaveBaselineInterpolatedTableToMVFile(baselinePath, dictionaryOfBaselineProps, datafilePath);
        }

        public string GetDefaultGenerateBaselineParams(string typeTorH) {
            return COM_RemotingAdapter.controller.GetDefaultGenerateBaselineParams(typeTorH);
        }

        public string ValidateGenerateBaselineTable(string baselinePath, string baselineGenerateParams) {
            return COM_RemotingAdapter.controller.ValidateGenerateBaselineTable(baselinePath, baselineGenerateParams);
        }

        /// <summary>
        /// Returns the reply unchanged, which DocCommunicator passes on to its caller as a string.
        /// </summary>
        public string GenerateBaselineTable(string baselinePath, string baselineGenerateParams) {
            return COM_RemotingAdapter.controller.GenerateBaselineTable(baselinePath, baselineGenerateParams);
        }

        public string GetGeneratingBaselineTables() {
            return COM_RemotingAdapter.controller.GetGeneratingBaselineTables();
        }

        public string GetListOfViews(string projectPath) {
            return COM_RemotingAdapter.controller.GetListOfViews(projectPath);
        }

        /// <summary>
        /// The type chooses the default view, and the reply is the JSON text that DocCommunicator
        /// reads with its view converter.
        /// </summary>
        public string GetDefaultViewProperties(string type) {
            return COM_RemotingAdapter.controller.GetDefaultViewProperties(type);
        }

        public string GetViewProperties(string viewPath) {
            return COM_RemotingAdapter.controller.GetViewProperties(viewPath);
        }

        public string ValidateViewProperties(string dictionaryOfViewProps) {
            return COM_RemotingAdapter.controller.ValidateViewProperties(dictionaryOfViewProps);
        }

        /// <summary>
        /// Declared void, although DocCommunicator.SetViewProperties returns the server's reply
        /// text; that text is dropped here.
        /// </summary>
        public void SetViewProperties(string path, string dictionaryOfViewProps) {
            COM_RemotingAdapter.controller.SetViewProperties(path, dictionaryOfViewProps); 
        }

        /// <summary>
        /// The reply is a JSON list that DocCommunicator reads as ViewStatus entries.
        /// </summary>
        public string GetRunningViews() {
            return COM_RemotingAdapter.controller.GetRunningViews();
        }

        public void AbortView(string viewPath) {
            COM_RemotingAdapter.controller.AbortView(viewPath);
        }
        
        /// <summary>
        /// streamingMode is forwarded exactly as given; this class does not check its value.
        /// </summary>
        public void RunView(string viewPath, string streamingMode) {
            COM_RemotingAdapter.controller.RunView(viewPath, streamingMode);
        }

        public string GetListOfCells() {
            return COM_RemotingAdapter.controller.GetListOfCells();
        }

        public string GetDefaultCalcCellConstParams() {
            return COM_RemotingAdapter.controller.GetDefaultCalcCellConstParams();
        }

        public string ValidateCalcCellConstParams(string dictionaryOfCellConstParmas) {
            return COM_RemotingAdapter.controller.ValidateCalcCellConstParams(dictionaryOfCellConstParmas);
        }

        public string CalcCellConstParams(string dictionaryOfCellConstParmas) {
            return COM_RemotingAdapter.controller.CalcCellConstParams(dictionaryOfCellConstParmas);
        }

        public string GetCalcCellConstResults() {
            return COM_RemotingAdapter.controller.GetCalcCellConstResults();
        }

        /// <summary>
        /// listOFRegionPaths is JSON array text, for example ["r1","r2"], in the form
        /// DocCommunicator sends it.
        /// </summary>
        public string GetListOfCellCalibrations(string listOFRegionPaths) {
            return COM_RemotingAdapter.controller.GetListOfCellCalibrations(listOFRegionPaths);
        }

        public string GetCellCalibration(string cellCalibrationPath) {
            return COM_RemotingAdapter.controller.GetCellCalibration(cellCalibrationPath);
        }

        public string GetCurrentCellCalibrationPath() {
            return COM_RemotingAdapter.controller.GetCurrentCellCalibrationPath();
        }

        /// <summary>
        /// Declared void, so the error reply that DocCommunicator reads from this call is dropped.
        /// </summary>
        public void SetCellCalibration(string dictionaryOfCellCalibrationParams) {
            COM_RemotingAdapter.controller.SetCellCalibration(dictionaryOfCellCalibrationParams);
        }

        public string GetListOfProbes() {
            return COM_RemotingAdapter.controller.GetListOfProbes();
        }

        public string GetListOfProbeCalibrations(string listOFRegionPaths) {
            return COM_RemotingAdapter.controller.GetListOfProbeCalibrations(listOFRegionPaths);
        }

        public string GetProbeCalibration(string probeCalibrationPath) {
            return COM_RemotingAdapter.controller.GetProbeCalibration(probeCalibrationPath);
        }

        public string GetCurrentProbeCalibrationPath() {
            return COM_RemotingAdapter.controller.GetCurrentProbeCalibrationPath();
        }

        public void SetProbeCalibration(string dictionaryOfProbeCalibrationParams) {
            COM_RemotingAdapter.controller.SetProbeCalibration(dictionaryOfProbeCalibrationParams);
        }

        /// <summary>
        /// The reply is a JSON list of entries, each with a "path" key that DocCommunicator then
        /// passes to GetReferenceTable.
        /// </summary>
        public string GetListOfReferenceTables() {
            return COM_RemotingAdapter.controller.GetListOfReferenceTables();
        }

        public string GetReferenceTable(string referencePath) {
            return COM_RemotingAdapter.controller.GetReferenceTable(referencePath);
        }

        /// <summary>
        /// Keeps the COM name declared in ICOMRemotingAdapter while calling the server's
        /// GetLastStatusRecord.
        /// </summary>
        public string GetLastStatusREcord(double maxAgeInSecs) {
            return COM_RemotingAdapter.controller.GetLastStatusRecord(maxAgeInSecs);
        }

        public string GetChamberStatus() {
            return COM_RemotingAdapter.controller.GetChamberStatus();
        }

        /// <summary>
        /// The chamber calls are declared void, so their error replies do not reach COM clients.
        /// </summary>
        public void CloseChamber() {
            COM_RemotingAdapter.controller.CloseChamber();
        }

        public void OpenChamber() {
            COM_RemotingAdapter.controller.OpenChamber();
        }

        public void GoToRoomTemperature() {
            COM_RemotingAdapter.controller.GoToRoomTemperature();
        }

        /// <summary>
        /// Returns JSON text that DocCommunicator reads as a list of CellAndProbeTestResult.
        /// </summary>
        public string RunCellAndProbeTest() {
            return COM_RemotingAdapter.controller.RunCellAndProbeTest();
        }

        public string GetTemperatureSmoothingTypes() {
            return COM_RemotingAdapter.controller.GetTemperatureSmoothingTypes();
        }

        /// <summary>
        /// Returns the server's reply text. The static proxy and channel stay registered
        /// afterwards, so later calls still target the same URI.
        /// </summary>
        public string Shutdown() {
            return COM_RemotingAdapter.controller.Shutdown();
        }
    }
}
