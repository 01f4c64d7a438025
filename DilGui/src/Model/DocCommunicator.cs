/*
 * Converts every option controller call into typed results. Arguments are serialized with Json or
 * ViewJson, and the remote string reply goes through Read, ReadList or Errors. The set and
 * generate calls hand back the raw reply text. The reply helpers are the only place where empty
 * replies and error objects are told apart from data, so a new remote call should use them rather
 * than deserialize the reply directly. Each GetAll method fetches a list of paths and then makes
 * one more remote call per path. Only views use ViewConverter, both when sending and when reading.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DilGui.Model.DataContainers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RemoteServerInterface;
using ErrorList = System.Collections.Generic.List<DilatometerOptionController.ErrorMessage>;

namespace DilGui.Model
{
    /// <summary>
    /// Typed client of the option controller. Containers travel as JSON text over the remote
    /// interface. A reply of null, "" or the JSON text null reads as no record, an empty list or no
    /// errors. Where errors are expected, a single error object becomes a list of one. Where a list
    /// or dictionary is expected, a single error object is the server's failure and is thrown as a
    /// DocCommunicatorException with its message.
    /// </summary>
    public class DocCommunicator
    {
        /// <summary>
        /// Every method forwards through this one interface, and the class keeps no other state, so
        /// calls here do not depend on one another or on their order.
        /// </summary>
        private readonly IRemoteServerInterface _remService;

        /// <summary>
        /// Used both for reading and for writing views, so BaseViewContainer values go out and come
        /// back through the same conversion.
        /// </summary>
        private static readonly JsonConverter ViewConverter = new ViewRecordJsonConverter();

        public DocCommunicator(IRemoteServerInterface remService)
        {
            _remService = remService;
        }

        #region Reply handling

        private static bool IsErrorObject(string reply)
        {
            // Lists start with '[' and JSON strings with a quote, so only a reply whose first
            // non-blank character is '{' can be an error object. TrimStart lets leading whitespace
            // through.
            if (string.IsNullOrEmpty(reply) || !reply.TrimStart().StartsWith("{"))
            {
                return false;
            }
            // A reply that starts with '{' but is not valid JSON makes JObject.Parse throw a
            // JsonReaderException to the caller.
            JObject obj = JObject.Parse(reply);
            // Requires exactly two properties. For example, {"Message":"m","Severity":1} counts as
            // an error, but a record with Message, Severity and one more field does not, so a data
            // record that happens to have those two fields is not taken for a failure.
            return obj.Count == 2 && obj["Message"] != null && obj["Severity"] != null;
        }

        private static T Read<T>(string reply, params JsonConverter[] converters)
        {
            if (string.IsNullOrEmpty(reply))
            {
                // For collections and dictionaries default(T) is null, which ReadList and the ??
                // fallbacks in the callers turn into an empty collection.
                return default(T);
            }
            // Lists and dictionaries implement IEnumerable, so only they get the error-object
            // check; a single container type is deserialized directly.
            if (typeof(IEnumerable).IsAssignableFrom(typeof(T)) && IsErrorObject(reply))
            {
                throw new DocCommunicatorException(JsonConvert.DeserializeObject<DilatometerOptionController.ErrorMessage>(reply).Message);
            }
            // The converters array is empty except for views, and an empty array leaves Json.NET's
            // default deserialization in place.
            return JsonConvert.DeserializeObject<T>(reply, converters);
        }

        private static ObservableCollection<T> ReadList<T>(string reply)
        {
            // Callers can bind to or enumerate the result at once. Each call yields a new
            // collection, so changing one result does not affect another.
            return Read<ObservableCollection<T>>(reply) ?? new ObservableCollection<T>();
        }

        private static ErrorList Errors(string reply)
        {
            // This check must come before Read: ErrorList implements IEnumerable, so Read would
            // throw on a single error object instead of returning it.
            if (IsErrorObject(reply))
            {
                return new ErrorList { JsonConvert.DeserializeObject<DilatometerOptionController.ErrorMessage>(reply) };
            }
            // An array reply becomes the list as it is. For example, [{...},{...}] yields two
            // errors, and an empty reply yields an empty list.
            return Read<ErrorList>(reply) ?? new ErrorList();
        }

        private static string Json(object container)
        {
            // Uses default settings with no converters, so this is only correct for containers
            // that need no custom conversion; views go through ViewJson instead.
            return JsonConvert.SerializeObject(container);
        }

        private static string ViewJson(BaseViewContainer view)
        {
            return JsonConvert.SerializeObject(view, ViewConverter);
        }

        #endregion

        #region Projects

        public List<string> GetRecentProjects()
        {
            // List<string> implements IEnumerable, so an error-object reply throws
            // DocCommunicatorException here instead of returning an empty list.
            return Read<List<string>>(_remService.GetRecentProjects()) ?? new List<string>();
        }

        public string GetCurrentProjectPath()
        {
            // Returns the reply text as it is, without parsing it as JSON.
            return _remService.GetCurrentProjectPath();
        }

        public ErrorList OpenProject(string folderPath)
        {
            return Errors(_remService.OpenProject(folderPath));
        }

        public ErrorList CreateNewProject(string emptyFolderPath)
        {
            return Errors(_remService.CreateNewProject(emptyFolderPath));
        }

        public ErrorList CloseProject()
        {
            return Errors(_remService.CloseProject());
        }

        #endregion

        #region Sample/cell properties

        public ObservableCollection<string> GetListOfSampleCellProperties()
        {
            return ReadList<string>(_remService.GetListOfSampleCellProperties());
        }

        public SampleCellPropContainer GetSampleCellProperties(string path)
        {
            return Read<SampleCellPropContainer>(_remService.GetSampleCellProperties(path));
        }

        public ObservableCollection<SampleCellPropContainer> GetAllSampCellProps()
        {
            var all = new ObservableCollection<SampleCellPropContainer>();
            // Makes one remote call for the list and one per path, adding records in list order.
            // An exception from any record call stops the loop and reaches the caller, so no
            // partial collection is returned.
            foreach (string path in GetListOfSampleCellProperties())
            {
                all.Add(GetSampleCellProperties(path));
            }
            return all;
        }

        public string GetCurrentSampleCellPath()
        {
            return _remService.GetCurrentSampleCellPath();
        }

        public ErrorList ValidateSampleCellProperties(SampleCellPropContainer props)
        {
            return Errors(_remService.ValidateSampleCellProperties(Json(props)));
        }

        /// <summary>
        /// Returns the server's reply text unchanged without reading it as errors, so any error
        /// object stays inside the string the caller gets.
        /// </summary>
        public string SetSampleCellProperties(string path, SampleCellPropContainer props)
        {
            return _remService.SetSampleCellProperties(path, Json(props));
        }

        #endregion

        #region Measurement regions and scans

        public ObservableCollection<string> GetListOfMeasurementRegions()
        {
            return ReadList<string>(_remService.GetListOfMeasurementRegions());
        }

        public MeasurementRegionContainer GetMeasurementRegionProperties(string path)
        {
            return Read<MeasurementRegionContainer>(_remService.GetMeasurementRegionProperties(path));
        }

        public ObservableCollection<MeasurementRegionContainer> GetAllMeasurementRegions()
        {
            var all = new ObservableCollection<MeasurementRegionContainer>();
            // Follows the same pattern as GetAllSampCellProps: one call for the list, then one
            // call per region.
            foreach (string path in GetListOfMeasurementRegions())
            {
                all.Add(GetMeasurementRegionProperties(path));
            }
            return all;
        }

        public ErrorList ValidateMeasurementRegionProperties(MeasurementRegionContainer region)
        {
            return Errors(_remService.ValidateMeasurementRegionProperties(Json(region)));
        }

        public string SetMeasurementRegionProperties(string path, MeasurementRegionContainer region)
        {
            return _remService.SetMeasurementRegionProperties(path, Json(region));
        }

        public TemperatureScanContainer GetDefaultScanTParams()
        {
            return Read<TemperatureScanContainer>(_remService.GetDefaultScanTParams());
        }

        public FieldScanContainer GetDefaultScanHParams()
        {
            return Read<FieldScanContainer>(_remService.GetDefaultScanHParams());
        }

        public ContinuousMeasurementScanContainer GetDefaultContinuousScanParams()
        {
            return Read<ContinuousMeasurementScanContainer>(_remService.GetDefaultContinuousScanParams());
        }

        public ErrorList ValidateScanTParams(TemperatureScanContainer scan)
        {
            return Errors(_remService.ValidateScanTParams(Json(scan)));
        }

        /// <summary>
        /// Each scan type has a validate call and a start call that take the same container and
        /// both return errors through Errors, so a caller can validate first and start only when
        /// the list comes back empty.
        /// </summary>
        public ErrorList StartScanT(TemperatureScanContainer scan)
        {
            return Errors(_remService.StartScanT(Json(scan)));
        }

        public ErrorList ValidateScanHParams(FieldScanContainer scan)
        {
            return Errors(_remService.ValidateScanHParams(Json(scan)));
        }

        public ErrorList StartScanH(FieldScanContainer scan)
        {
            return Errors(_remService.StartScanH(Json(scan)));
        }

        public ErrorList ValidateContinuousScanParams(ContinuousMeasurementScanContainer scan)
        {
            return Errors(_remService.ValidateContinuousScanParams(Json(scan)));
        }

        public ErrorList StartContinuousScan(ContinuousMeasurementScanContainer scan)
        {
            return Errors(_remService.StartContinuousScan(Json(scan)));
        }

        public MeasurementStatusContainer GetMeasurementStatus()
        {
            return Read<MeasurementStatusContainer>(_remService.GetMeasurementStatus());
        }

        public ErrorList AbortMeasurement()
        {
            return Errors(_remService.AbortMeasurement());
        }

        #endregion

        #region Baseline tables

        public ObservableCollection<string> GetListOfBaselineTables()
        {
            return ReadList<string>(_remService.GetListOfBaselineTables());
        }

        public BaselineTableContainer GetBaselineTable(string path)
        {
            return Read<BaselineTableContainer>(_remService.GetBaselineTable(path));
        }

        public ObservableCollection<BaselineTableContainer> GetAllBaselineTables()
        {
            var all = new ObservableCollection<BaselineTableContainer>();
            foreach (string path in GetListOfBaselineTables())
            {
                all.Add(GetBaselineTable(path));
            }
            return all;
        }

        public ObservableCollection<string> GetListOfGeneratingBaselineTables()
        {
            return ReadList<string>(_remService.GetGeneratingBaselineTables());
        }

        public ErrorList ImportBaselineTable(string tablePath)
        {
            return Errors(_remService.ImportBaselineTable(tablePath));
        }

        public ErrorList SaveBaselineTableToMVFile(string path, string datafilePath)
        {
            return Errors(_remService.SaveBaselineTableToMVFile(path, datafilePath));
        }

        public ErrorList SaveBaselineInterpolatedTableToMVFile(string path, BaselineInterpolationParamsContainer parms, string datafilePath)
        {
            // Only the interpolation parameters are serialized; both path strings are passed as
            // they are.
            return Errors(_remService.SaveBaselineInterpolatedTableToMVFile(path, Json(parms), datafilePath));
        }

        public ErrorList ValidateBaselineTable(string path, BaselineTableContainer table)
        {
            return Errors(_remService.ValidateBaselineTable(path, Json(table)));
        }

        public string SetBaselineTable(string path, BaselineTableContainer table)
        {
            return _remService.SetBaselineTable(path, Json(table));
        }

        public BaselineGeneratorContainer GetDefaultGenerateBaselineParams(string typeTorH)
        {
            return Read<BaselineGeneratorContainer>(_remService.GetDefaultGenerateBaselineParams(typeTorH));
        }

        public ErrorList ValidateGenerateBaselineTable(string path, BaselineGeneratorContainer parms)
        {
            return Errors(_remService.ValidateGenerateBaselineTable(path, Json(parms)));
        }

        public string GenerateBaselineTable(string path, BaselineGeneratorContainer parms)
        {
            return _remService.GenerateBaselineTable(path, Json(parms));
        }

        #endregion

        #region Views

        public ObservableCollection<string> GetListOfViews(string projectPath)
        {
            return ReadList<string>(_remService.GetListOfViews(projectPath));
        }

        public BaseViewContainer GetDefaultViewProperties(string type)
        {
            // The type string chooses which default view the server returns, and ViewConverter
            // reads the reply into a BaseViewContainer.
            return Read<BaseViewContainer>(_remService.GetDefaultViewProperties(type), ViewConverter);
        }

        public BaseViewContainer GetViewProperties(string path)
        {
            return Read<BaseViewContainer>(_remService.GetViewProperties(path), ViewConverter);
        }

        public ErrorList ValidateViewProperties(BaseViewContainer view)
        {
            return Errors(_remService.ValidateViewProperties(ViewJson(view)));
        }

        public string SetViewProperties(string path, BaseViewContainer view)
        {
            return _remService.SetViewProperties(path, ViewJson(view));
        }

        public ObservableCollection<ViewStatus> GetRunningViews()
        {
            return ReadList<ViewStatus>(_remService.GetRunningViews());
        }

        public ErrorList AbortView(string path)
        {
            return Errors(_remService.AbortView(path));
        }

        public ErrorList RunView(string path, string streamingMode)
        {
            return Errors(_remService.RunView(path, streamingMode));
        }

        #endregion

        #region Cell constant and calibrations

        public ObservableCollection<string> GetListOfCells()
        {
            return ReadList<string>(_remService.GetListOfCells());
        }

        public ObservableCollection<string> GetListOfProbes()
        {
            return ReadList<string>(_remService.GetListOfProbes());
        }

        public CalcCellConstContainer GetDefaultCalcCellConstParams()
        {
            return Read<CalcCellConstContainer>(_remService.GetDefaultCalcCellConstParams());
        }

        public ErrorList ValidateCalcCellConstParams(CalcCellConstContainer parms)
        {
            return Errors(_remService.ValidateCalcCellConstParams(Json(parms)));
        }

        public ErrorList CalcCellConstParams(CalcCellConstContainer parms)
        {
            return Errors(_remService.CalcCellConstParams(Json(parms)));
        }

        public Dictionary<string, object> GetCalcCellConstResults()
        {
            // A dictionary implements IEnumerable, so an error-object reply throws here, while an
            // empty reply returns null rather than an empty dictionary.
            return Read<Dictionary<string, object>>(_remService.GetCalcCellConstResults());
        }

        public ObservableCollection<CalibrationVersionsContainer> GetListOfCellCalibrations(List<string> regionPaths)
        {
            // The region paths are sent as a single JSON array, for example ["r1","r2"].
            return ReadList<CalibrationVersionsContainer>(_remService.GetListOfCellCalibrations(Json(regionPaths)));
        }

        public ObservableCollection<CalibrationVersionsContainer> GetListOfProbeCalibrations(List<string> regionPaths)
        {
            return ReadList<CalibrationVersionsContainer>(_remService.GetListOfProbeCalibrations(Json(regionPaths)));
        }

        public CellCalibrationContainer GetCellCalibration(string path)
        {
            return Read<CellCalibrationContainer>(_remService.GetCellCalibration(path));
        }

        public ErrorList SetCellCalibration(CellCalibrationContainer cal)
        {
            return Errors(_remService.SetCellCalibration(Json(cal)));
        }

        public ProbeCalibrationContainer GetProbeCalibration(string path)
        {
            return Read<ProbeCalibrationContainer>(_remService.GetProbeCalibration(path));
        }

        public ErrorList SetProbeCalibration(ProbeCalibrationContainer cal)
        {
            return Errors(_remService.SetProbeCalibration(Json(cal)));
        }

        public StdRefTableContainer GetReferenceTable(string path)
        {
            return Read<StdRefTableContainer>(_remService.GetReferenceTable(path));
        }

        /// <summary>
        /// The list gives each table's description and path; the table itself carries no path, so
        /// it takes the listed one.
        /// </summary>
        public ObservableCollection<StdRefTableContainer> GetAllStdRefTables()
        {
            var all = new ObservableCollection<StdRefTableContainer>();
            // Each entry must have a "path" key; if one is missing, the indexer throws
            // KeyNotFoundException.
            foreach (Dictionary<string, string> entry in ReadList<Dictionary<string, string>>(_remService.GetListOfReferenceTables()))
            {
                StdRefTableContainer table = GetReferenceTable(entry["path"]);
                table.Path = entry["path"];
                all.Add(table);
            }
            return all;
        }

        #endregion

        #region Status, chamber and system

        public Dictionary<string, object> GetLastStatusRecord(double maxAgeInSecs)
        {
            // maxAgeInSecs is sent unchanged; this class applies no age check of its own.
            return Read<Dictionary<string, object>>(_remService.GetLastStatusRecord(maxAgeInSecs));
        }

        public Dictionary<string, string> GetChamberStatus()
        {
            // Unlike GetLastStatusRecord, the values here are read as strings.
            return Read<Dictionary<string, string>>(_remService.GetChamberStatus());
        }

        public ErrorList OpenChamber()
        {
            return Errors(_remService.OpenChamber());
        }

        public ErrorList CloseChamber()
        {
            return Errors(_remService.CloseChamber());
        }

        public ErrorList GoToRoomTemperature()
        {
            return Errors(_remService.GoToRoomTemperature());
        }

        public List<CellAndProbeTestResult> RunCellAndProbeTest()
        {
            // Falls back to an empty list as ReadList does, but returns a List rather than an
            // ObservableCollection.
            return Read<List<CellAndProbeTestResult>>(_remService.RunCellAndProbeTest()) ?? new List<CellAndProbeTestResult>();
        }

        public ErrorList Shutdown()
        {
            // Reads the shutdown reply as errors; an empty reply means an empty list.
            return Errors(_remService.Shutdown());
        }

        public void LogError(string errorMessage)
        {
            // Returns nothing and reads no reply.
            _remService.LogError(errorMessage);
        }

        #endregion
    }
}
