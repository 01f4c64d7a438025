/*
 * Declares the controller's shared enums, a packed binary record and the internal interfaces that
 * split the dilatometer option into parts. IOptionController handles projects and records,
 * IDilatometerSystem controls the hardware, and separate interfaces cover the baseline,
 * cell-constant and record-access workers and the error logger. The interfaces hold no state and
 * set no call order. Only the visitor class at the end has code, and its constructor hands every
 * argument straight to ToolchainFactory.
 */
using Autofac;
using Autofac.Features.OwnedInstances;
using DilatometerOptionController.Hardware;
using DilatometerOptionController.Records;
using DilatometerOptionController.Toolchains;
using MELSADEX;
using MathNet.Numerics;
using BRIRIREX.FileIO.Interfaces;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DilCapture.Interfaces;

[assembly: CLSCompliant(true)]
namespace DilatometerOptionController {
    #region Public Members
    /// <summary>
    /// Public, unlike the internal members below, so code outside the assembly can name the two
    /// baseline kinds.
    /// </summary>
    public enum BaselineType {
        ThermalExpansion,
        Magnetostriction
    }
    #endregion

    #region Internal Members

    /// <summary>
    /// A three-level outcome with default numbering, so pass, warning and fail are 0, 1 and 2, and
    /// a zero-initialized Disposition reads as pass.
    /// </summary>
    internal enum Disposition {
        pass,
        warning,
        fail
    }
    /// <summary>
    /// Sequential layout with 2-byte packing adds no padding between fields. The two UInt32 fields
    /// take bytes 0 to 7, the five doubles start at offsets 8, 16, 24, 32 and 40, and the struct is
    /// 48 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct DilPackedData {
        public UInt32 module_time;
        public UInt32 cycle_coun;
        public double tap_imbal;
        public double coarse_imbal;
        public double fine_imbal;
        public double adc_imbal;
        public double th_res;
    }

    internal interface IBaselineGenerationThread {
        void StartGeneration(String tablePath);
    }

    internal interface IBaselineInterpolator {
        DOCError StartGeneration();
    }

    internal interface IBaselineTableGenerator {
        /// <summary>
        /// Takes its input through a reader and also receives a writer for a test file alongside
        /// the generated Baseline.
        /// </summary>
        DilatometerOptionController.Records.Baseline Generate(BaselineGeneratorParams generatorParams, IDatFileReader reader, IDatFileWriter testfileWriter);
    }

    internal interface ICellConstGenFactory {
        /// <summary>
        /// Builds a generator configured from one set of cell-constant parameters.
        /// </summary>
        ICellConstantGenerator GetGenerator(CellConstGenParams cellConstParams);
    }

    /// <summary>
    /// Generate starts the calculation, and IsRunning and IsComplete let a caller poll it. The
    /// interface fixes no order, so it does not say whether GetConstant is meaningful before
    /// IsComplete.
    /// </summary>
    internal interface ICellConstantGenerator {
        IDOCErrorLogger logger { get; set; }
 
        void Generate();

        double GetConstant();

        bool IsRunning();

        bool IsComplete();
    }

    internal interface IDOCErrorLogger {
        /// <summary>
        /// When name is left out, the compiler passes the calling member's name, so entries name
        /// their source without the caller typing it. Passing a value explicitly replaces it.
        /// </summary>
        void LogError(DOCError error, [CallerMemberName]string name = null);
        void LogErrors(IEnumerable<DOCError> errors, [CallerMemberName]string name = null);
        void Log(String logItem, [CallerMemberName]string name = null);
    }

    internal interface IDatafileIndexer {
        void StartIndexing();
        void StopIndexing();
    }

    /// <summary>
    /// Timestamps are doubles, and records come back as one string holding up to count records
    /// after or before the given timestamp.
    /// </summary>
    internal interface IDatfileRecordAccess {
        double GetFirstTimestamp();
        double GetLastTimestamp();
        double GetLastTimestampFromRawfile();
        string GetRecordsAfter(double timestamp, Int32 count);
        string GetRecordsBefore(double timestamp, Int32 count);
    }

    /// <summary>
    /// Hardware-side operations return bool. IOptionController declares methods of the same names
    /// that return DOCError instead.
    /// </summary>
    internal interface IDilatometerSystem {
        void SetTemperatureInterpolation(ITableInterpolation interpTable);
        /// <summary>
        /// maxAgeInSecs bounds how old the returned status record may be.
        /// </summary>
        DilData GetStatusRecord(double maxAgeInSecs);
        Dictionary<string, string> GetChamberStatus();
        bool CloseChamber();
        bool OpenChamber();
        bool GoToRoomTemperature();
        void SetSlotMultiplier(int slotMultiplier);
        void SetSampleLength(double sampleLength);
        void SetCellConstant(double cellConstant);
        void ClearTableInterpolation();
        IDilatometerModule Module { get; }
    }

    public interface IErrorMessage {
        /// <summary>
        /// Human-readable message describing the problem with the instance's data.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Indicates the seriousness of the error.
        /// </summary>
        DOCError.ErrorSeverity Severity { get; }

        /// <summary>
        /// Redeclaring ToString puts it in the interface contract, though every class already
        /// inherits one from object.
        /// </summary>
        string ToString();
    }

    /// <summary>
    /// The DOC class provides a comprehensive interface to control all aspects of the
    /// DilatometerOptionController without any knowledge of how the menu system that is provided
    /// with the controller works.
    /// 
    /// The front facing menu system will only call members within this interface (except for the
    /// Dispose method which is defined by IDisposable but not listed here because it doesn't
    /// actually return anything or take any arguments).
    /// 
    /// The front facing menu system will not call DOC like a self contained unit and instead use
    /// it as a general repository for dilatometer parameters and global functions to find those
    /// parameters.
    /// 
    /// DOC should have a method for every member variable that exists within other objects the
    /// front facing menu system wants to interact with both in the reading and writing of those
    /// variables.
    /// 
    /// All the objects again, should not function as stand alone units when put in DOC, and
    /// should instead be sandbox areas of filenames and deployment strategies to meet the needs
    /// of DOC.
    /// </summary>
    internal interface IOptionController {
        IDOCErrorLogger Logger { get; }

        IList<string> GetRecentProjects();
        DOCError CreateNewProject(string emptyFolderPath);
        DOCError CloseProject();
        IList<DOCError> OpenProject(string folderPath);

        string GetCurrentProjectPath();

        /// <summary>
        /// Sample cells, measurement regions, baselines and views share one pattern. Each has a
        /// list method, a Get by path, a Validate that returns a list of DOCError, and a Set that
        /// takes a path and the record and returns a string.
        /// </summary>
        IList<string> GetListOfSampleCellProperties();
        SampleCellProperties GetSampleCellProperties(string sampleCellPath);
        string GetCurrentSampleCellPath();
        IList<DOCError> ValidateSampleCellProperties(SampleCellProperties sampleCellProperties);
        string SetSampleCellProperties(string sampleCellPath, SampleCellProperties props);

        IList<string> GetListOfMeasurementRegions();
        MeasurementRegion GetMeasurementRegionProperties(string regionPath);
        IList<DOCError> ValidateMeasurementRegionProperties(MeasurementRegion region);
        string SetMeasurementRegionProperties(string regionPath, MeasurementRegion props);

        /// <summary>
        /// Each scan kind has a default-params getter, a Validate and a Start. Start returns a
        /// single DOCError, progress is read through GetMeasurementStatus, and AbortMeasurement
        /// stops the measurement.
        /// </summary>
        DilatometerOptionController.Measurement.TempScanParams GetDefaultScanTParams();
        DilatometerOptionController.Measurement.FieldScanParams GetDefaultScanHParams();
        DilatometerOptionController.Measurement.ContinuousMeasureParams GetDefaultContinuousScanParams();
        IList<DOCError> ValidateScanTParams(DilatometerOptionController.Measurement.TempScanParams parms);
        DOCError StartScanT(DilatometerOptionController.Measurement.TempScanParams parms);
        IList<DOCError> ValidateScanHParams(DilatometerOptionController.Measurement.FieldScanParams parms);
        DOCError StartScanH(DilatometerOptionController.Measurement.FieldScanParams parms);
        IList<DOCError> ValidateContinuousScanParams(DilatometerOptionController.Measurement.ContinuousMeasureParams parms);
        DOCError StartContinuousScan(DilatometerOptionController.Measurement.ContinuousMeasureParams parms);
        DilatometerOptionController.Measurement.MeasureStatus GetMeasurementStatus();
        DOCError AbortMeasurement();

        IList<string> GetListOfBaselineTables();
        Baseline GetBaselineTable(string baselinePath);
        IList<string> GetDirectoryOfBaselineFiles(string projectPath);
        Baseline GetBaselineTableFromFile(string filePath);
        DOCError ImportBaselineTable(string tablePath);
        IList<DOCError> ValidateBaselineTable(string baselinePath, Baseline baseline);
        string SetBaselineTable(string baselinePath, Baseline props);
        DOCError SaveBaselineTableToMVFile(string baselinePath, string datafilePath);
        DOCError SaveBaselineInterpolatedTableToMVFile(string baselinePath, BaselineInterpolationParams interpolationParams, string datafilePath);

        BaselineGeneratorParams GetDefaultGenerateBaselineParams(string typeTorH);
        /// <summary>
        /// Like the other Set methods, it takes a path and parameters and returns a string.
        /// ValidateGenerateBaselineTable and GetGeneratingBaselineTables further down belong with
        /// it.
        /// </summary>
        string GenerateBaselineTable(string baselinePath, BaselineGeneratorParams parms);

        IList<string> GetListOfViews(string projectPath);
        ViewRecord GetDefaultViewProperties(string type);
        ViewRecord GetViewProperties(string viewPath);
        IList<DOCError> ValidateViewProperties(ViewRecord props);
        string SetViewProperties(string path, ViewRecord props);
        IList<ToolchainStatus> GetRunningViews();
        DOCError AbortView(string viewPath);
        DOCError RunView(string viewPath, string streamingMode);

        IList<string> GetListOfCells();
        CellConstGenParams GetDefaultCalcCellConstParams();
        IList<DOCError> ValidateCalcCellConstParams(CellConstGenParams cellConstParams);
        /// <summary>
        /// CalcCellConstParams starts the calculation from its parameters, and
        /// GetCalcCellConstResults reads the results back as a name-to-value dictionary.
        /// </summary>
        IList<DOCError> CalcCellConstParams(CellConstGenParams dictionaryOfCellConstParmas);
        Dictionary<string, object> GetCalcCellConstResults();
        IList<CalVersion> GetListOfCellCalibrations(IList<string> listOfRegionNames);
        CellCalibration GetCellCalibration(string cellCalibrationPath);
        string GetCurrentCellCalibrationPath();
        DOCError SetCellCalibration(CellCalibration cellCalibration);

        IList<string> GetListOfProbes();
        IList<CalVersion> GetListOfProbeCalibrations(IList<String> listOfRegionPaths);
        ProbeCalibration GetProbeCalibration(string probeCalibrationPath);
        string GetCurrentProbeCalibrationPath();
        DOCError SetProbeCalibration(ProbeCalibration probeCalibration);

        IList<Dictionary<string, string>> GetListOfReferenceTables();
        Reference GetReferenceTable(string referencePath);

        /// <summary>
        /// These five members return DOCError in place of the bool results of the matching
        /// IDilatometerSystem members.
        /// </summary>
        DilData GetLastStatusRecord(double maxAgeInSecs);
        Dictionary<string, string> GetChamberStatus();
        DOCError CloseChamber();
        DOCError OpenChamber();
        DOCError GoToRoomTemperature();

        IList<TestResult> RunCellAndProbeTest();
        IList<string> GetTemperatureSmoothingTypes();
        IList<DOCError> ValidateGenerateBaselineTable(String baselinePath, BaselineGeneratorParams parms);
        DOCError CanShutdown();
        IList<string> GetGeneratingBaselineTables();
    }

    /// <summary>
    /// Combines ToolchainFactory's construction helpers with one Visit overload per view record
    /// type.
    /// </summary>
    internal class ViewToolchainVisitor: ToolchainFactory, DilatometerOptionController.Toolchains.IToolchainVisitor {
        IToolchain Toolchain;
        /// <summary>
        /// Exposes the toolchain read-only to the assembly, and only this class can assign it
        /// through the private setter.
        /// </summary>
        internal IToolchain GetToolchain { get => Toolchain; private set => Toolchain = value; }

        /// <summary>
        /// Every dependency is passed unchanged to the ToolchainFactory base constructor.
        /// </summary>
        public ViewToolchainVisitor(IProjectManager _projectManager,
            IToolchainProvider _toolchainProvider,
            IWidgetBuilder widgetBuilder,
            Func<string, bool, Owned<IOutStream>> outstreamFactory,
            string _systemPath) :
            base(_projectManager, _toolchainProvider, widgetBuilder, outstreamFactory, _systemPath) {
        }

        /// <summary>
        /// C# picks the overload from the compile-time type of the record argument.
        /// </summary>
        public void Visit(Records.RawDilationViewRecord record) {
        }

        public void Visit(Records.ThermExpViewRecord record) {
        }

        public void Visit(Records.MagnetostrictionViewRecord record) {
        }

        public void Visit(Records.MergedViewRecord record) {
        }
    }

    #endregion
}
