/*
 * Implements IOptionController as a coordinating layer. Requests become calls on the project
 * manager, measurement manager, toolchain manager, hardware system and option file store, and most
 * problems come back as DOCError values. Single-result methods return null on success, while
 * validators and some others return lists; Utility.HasFatalErrors decides whether a list blocks
 * the action. Setters validate first, make a unique name when the path is empty, then store; for
 * sample cells and cell calibrations they also push sample length, slot sign, cell constant and
 * temperature table to the hardware. Project create, open and close, and shutdown, are refused
 * while a scan or view runs, and a successful project change replaces the cached defaults.
 * Reference tables are read from the Standards folder once, on first use, and kept in a field.
 */
using Autofac.Core.Lifetime;
using System;
using System.Collections.Generic;
using System.Linq;
using DilatometerOptionController.Toolchains;
using DilatometerOptionController.Measurement;
using System.IO;
using Autofac;
using System.Text.RegularExpressions;
using DilatometerOptionController.Records;
using DilatometerOptionController.Hardware;
using DilatometerOptionController.IO.Project;
using DilatometerOptionController.IO;
using MathNet.Numerics.LinearAlgebra;

namespace DilatometerOptionController
{
    /// <summary>
    /// OptionController handles all business logic for the Dilatometer Option Controller.
    /// </summary>
    /// <remarks>
    /// This class is internal. Users should only refer to IOptionController and receive the OptionController instance from the MasterDependencyResolver.
    ///
    /// Each method is documented in the IOptionController class - please refer to that documentation for a description of what each methods does.
    /// </remarks>
    class OptionController : IOptionController
    {
        #region Private Attributes
        /// <summary>
        /// measureManager is the bridge between the GUI interface to this class, and the ScanController, so we can perform a Measurement Scan using the Dilatomter Module.
        /// </summary>
        private readonly IMeasurementManager measureManager;

        /// <summary>
        /// Manages the currently loaded project and its records.
        /// </summary>
        private readonly IProjectManager projectManager;
        /// <summary>
        /// Path of the system folder. Its parent is treated as the option root that holds the
        /// Calibrations and Standards folders, and the path itself is handed to
        /// DOCInitializationManager to read and write the recent-projects list.
        /// </summary>
        private readonly string systemPath;

        /// <summary>
        /// ToolchainFactory creates baseline generation and view toolchains.
        /// </summary>
        private readonly IToolchainFactory toolchainFactory;

        /// <summary>
        /// Encapsulation of our hardware module, smoother, and PID.
        /// </summary>
        private readonly IDilatometerSystem dilatometerSystem;
        /// <summary>
        /// Runs baseline-generation and view toolchains and reports which are running; a non-empty
        /// list of running views blocks creating, opening or closing a project and shutting down.
        /// </summary>
        private readonly IToolchainManager toolchainManager;
        /// <summary>
        /// Builds a cell-constant generator from parameters that passed validation in
        /// CalcCellConstParams.
        /// </summary>
        private readonly ICellConstGenFactory cellConstantGenFactory;
        /// <summary>
        /// Diagnostic logger, also exposed through Logger; validation, start and abort methods pass
        /// their results here together with the method name.
        /// </summary>
        private readonly IDOCErrorLogger diagLogger;

        /// <summary>
        /// File and folder access for the option's calibration, standards and project files.
        /// </summary>
        private readonly IDilatometerOptionFileIO optionIO;


        /// <summary>
        /// Factory to create BaselineInterpolators for exporting Baseline tables
        /// </summary>
        private readonly Func<BaselineInterpolationParams, string, IBaselineInterpolator> baselineIterpolationFactory;

        /// <summary>
        /// Factory to create Baseline Generation threads.
        /// </summary>
        private readonly Func<BaselineGeneratorParams, IToolchain, IBaselineGenerationThread> baselineGeneratorFactory;

        /// <summary>
        /// Factory to create interpolation tables from a datafile.
        /// </summary>
        private readonly Func<string, MELSADEX.ITableInterpolation> tableInterpFactory;

        /// <summary>
        /// Cached default parameters for views, baseline generation and cell-constant runs. A fresh
        /// store replaces it after a project is created, closed, or opened without fatal errors, so
        /// settings cached while working on one project are not offered in the next.
        /// </summary>
        private DefaultStore defaults = new DefaultStore();

        #region Cell Constant Attributes
        /// <summary>
        /// The cell constant generator that handles calculating a cell constant.
        /// </summary>
        private ICellConstantGenerator cellConstantGenerator;

        /// <summary>
        /// Stores a dictionary of the reference tables found in the Standard folder, for the currently loaded project. The keys are strings giving the file names, and the values are the reference table stored in a CSVColumn.
        /// </summary>
        private Dictionary<string, Reference> referenceTables;
        #endregion
        #endregion

        #region Constructor        
        /// <summary>
        /// OptionController constructor.
        /// </summary>
        /// <param name="system">The hardware interface system.</param>
        public OptionController(string systemPath, IProjectManager projectManager, IToolchainFactory toolchainFactory, IToolchainManager toolchainManager,
                                IMeasurementManager measureManager, ICellConstGenFactory cellConstantGenFactory, 
                                Func<BaselineInterpolationParams, string, IBaselineInterpolator> baselineIterpolationFactory,
                                Func<BaselineGeneratorParams, IToolchain, IBaselineGenerationThread> baselineGeneratorFactory,
                                Func<string, MELSADEX.ITableInterpolation> tableInterpFactory,
                                IDilatometerSystem system, IDilatometerOptionFileIO optionIO, IDOCErrorLogger diagnosticLogger)
        {
            // Constructor arguments are injected by Autofac using the MasterDependencyResolver
            this.systemPath = systemPath;
            this.dilatometerSystem = system;
            this.projectManager = projectManager;
            this.toolchainFactory = toolchainFactory;
            this.toolchainManager = toolchainManager;
            this.cellConstantGenFactory = cellConstantGenFactory;
            this.measureManager = measureManager;
            this.diagLogger = diagnosticLogger;
            // Logged as soon as the logger field is set, before the factories and file IO are
            // stored.
            this.diagLogger.Log("Dilatometer Option Controller starting", ".ctor");

            // Store factories for creating other business objects.
            this.baselineGeneratorFactory = baselineGeneratorFactory;
            this.baselineIterpolationFactory = baselineIterpolationFactory;
            this.tableInterpFactory = tableInterpFactory;
            this.optionIO = optionIO;
        }
        #endregion
        
        #region Interface Methods

        #region Utility

        /// <summary>
        /// Returns the same logger instance this class writes to, so entries made by callers land
        /// in the same diagnostic log.
        /// </summary>
        public IDOCErrorLogger Logger
        {
            get { return diagLogger; }
        }
        #endregion

        #region Project Management Methods

        /// <summary>
        /// Return a list of previously opened projects in order of recent to least recent
        /// </summary>
        /// <returns></returns>
        public IList<string> GetRecentProjects()
        {
            // A new DOCInitializationManager is built from systemPath on every call; this class
            // holds no recent-project state, and the list comes straight from that manager.
            var systemMgr = new DOCInitializationManager(systemPath);
            return systemMgr.GetRecentProjects();
        }
        
        /// <summary>
        /// Returns null on success. The scan check comes before the view check, so with both
        /// running only the scan message is returned. CreateProject runs before the recent-projects
        /// list is updated, so a folder whose creation throws is never added to that list; the
        /// exception message is wrapped in a fatal error instead.
        /// </summary>
        public DOCError CreateNewProject(string emptyFolderPath)
        {
            DOCError result = null;

            if (measureManager.IsScanRunning())
            {
                result = new DOCError("Cannot create a new project while a scan is running.", DOCError.ErrorSeverity.Fatal);
            }
            else if (toolchainManager.GetListOfRunningViews().Count > 0)
            {
                result = new DOCError("Cannot create a new project while a view is running.", DOCError.ErrorSeverity.Fatal);
            }
            else
            // All OK ot go on.
            {
                try
                {
                    projectManager.CreateProject(emptyFolderPath);
                    // The new project starts from fresh defaults rather than those cached for the
                    // previous project.
                    defaults = new DefaultStore();

                    // now we need to update the recent projects list
                    
                    var systemMgr = new DOCInitializationManager(systemPath);
                    systemMgr.SetRecentProject(emptyFolderPath);
                }
                catch (Exception ex)
                {
                    result = new DOCError("Could not create new project. Failed with exception: " + ex.Message + ".", DOCError.ErrorSeverity.Fatal);
                }
            }
            return result;
        }

        /// <summary>
        /// Same guards and null-on-success contract as CreateNewProject; defaults are reset only
        /// when Close returns without throwing.
        /// </summary>
        public DOCError CloseProject()
        {
            DOCError result = null;

            if (measureManager.IsScanRunning())
            {
                result = new DOCError("Cannot close project while a scan is running.", DOCError.ErrorSeverity.Fatal);
            }
            else if (toolchainManager.GetListOfRunningViews().Count > 0)
            {
                result = new DOCError("Cannot close project while a view is running.", DOCError.ErrorSeverity.Fatal);
            }
            else
            {
                try
                {
                    projectManager.Close();
                    defaults = new DefaultStore();
                }
                catch (Exception ex)
                {
                    result = new DOCError("Could not close project. Failed with exception: " + ex.Message + ".", DOCError.ErrorSeverity.Fatal);
                }
            }
            
            return result;
        }

        /// <summary>
        /// Returns a list that is empty when everything succeeded. The guards return at once with a
        /// single fatal error. Otherwise Load's own errors are kept, and only if none is fatal does
        /// the method reset defaults, record the folder as recent and configure the hardware from
        /// the newest sample cell and its current cell calibration. Hardware problems are added as
        /// conditional errors, so the project stays open; any exception becomes one more fatal
        /// error.
        /// </summary>
        public IList<DOCError> OpenProject(string folderPath)
        {
            List<DOCError> result = new List<DOCError>();
            // Check for conflicts before trying to open project.
            if (measureManager.IsScanRunning())
            {
                result.Add(new DOCError("A new project can't be opened while a scan is running.", DOCError.ErrorSeverity.Fatal));
                return result;
            }

            if (toolchainManager.GetListOfRunningViews().Count > 0)
            {
                result.Add(new DOCError("A new project can't be opened while a views are running.", DOCError.ErrorSeverity.Fatal));
                return result;
            }
            // All OK, open project.
            try
            {
                result.AddRange(projectManager.Load(folderPath));
                // Fatal load errors skip every step below, leaving defaults, the recent list and
                // the hardware as they were.
                if (!Utility.HasFatalErrors(result))
                {
                    defaults = new DefaultStore();
                    // now we need to update the recent projects list
                    var systemMgr = new DOCInitializationManager(systemPath);
                    systemMgr.SetRecentProject(folderPath);

                    // Configure hardware with the cell and sample properties:
                    string calibrationPath = GetCurrentCellCalibrationPath();
                    CellCalibration calibration;
                    if (!string.IsNullOrEmpty(calibrationPath))
                    {

                        calibration = GetCellCalibration(calibrationPath);

                        // Takes the directory two levels above the calibration path. When
                        // calibrationPath is rooted, for example
                        // R/Calibrations/Cells/S/versions/x.cfg, this gives
                        // R/Calibrations/Cells/S; Path.Combine below then discards its earlier
                        // arguments and keeps that rooted value, so cacheDir is that cell's
                        // folder.
                        string serialNumber = Path.GetDirectoryName(Path.GetDirectoryName(calibrationPath));
                        if (!string.IsNullOrEmpty(serialNumber) && calibration != null)
                        {
                            string optionRoot = optionIO.directory.GetParent(systemPath).ToString();
                            string cacheDir = Path.Combine(optionRoot, "Calibrations", "Cells", serialNumber);
                            // The old table is cleared before the new one is set. The new table is
                            // read from the cache folder under the calibration's thermTableID, and
                            // the cell constant comes from the same calibration.
                            dilatometerSystem.ClearTableInterpolation();
                            dilatometerSystem.SetTemperatureInterpolation(tableInterpFactory.Invoke(Path.Combine(cacheDir,"cache", calibration.thermTableID)));
                            dilatometerSystem.SetCellConstant(calibration.cellConstant);
                        }
                        else
                        {
                            result.Add(new DOCError("Invalid cell path, unable to set interpolation table.", DOCError.ErrorSeverity.Conditional));
                        }
                    }

                    // The newest sample cell also sets the sample length and slot sign; a record
                    // that cannot be read is reported as conditional.
                    string samplePropertyPath = GetCurrentSampleCellPath();
                    if (!string.IsNullOrEmpty(samplePropertyPath))
                    {

                        SampleCellProperties props = GetSampleCellProperties(samplePropertyPath);
                        if (props != null)
                        {
                            dilatometerSystem.SetSampleLength(props.sampleLength);
                            // Slot "R" maps to a multiplier of 1. Because the comparison is exact,
                            // every other value maps to -1, including lowercase "r" and the empty
                            // string.
                            dilatometerSystem.SetSlotMultiplier(props.sampleSlot == "R" ? 1 : -1);

                        }
                        else
                        {
                            result.Add(new DOCError("Could not load current sample cell path.", DOCError.ErrorSeverity.Conditional));
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                result.Add(new DOCError("Could not open project '" + folderPath + "'. Failed with exception: " + ex.Message + ".", DOCError.ErrorSeverity.Fatal));
            }
            
            return result;
        }

        /// <summary>
        /// Returns an empty string rather than null when there is no project manager; otherwise it
        /// returns whatever ProjectPath holds.
        /// </summary>
        public string GetCurrentProjectPath()
        {
            string result = "";
            if (projectManager != null)
                result = projectManager.ProjectPath;
            return result;
        }
        #endregion

        #region Sample Cell Methods

        public IList<string> GetListOfSampleCellProperties()
        {
            return projectManager.GetSampleCellPaths();
        }

        /// <summary>
        /// Returns null when the path is not a known sample cell; the existence check runs first,
        /// so the getter is only reached for existing keys.
        /// </summary>
        public SampleCellProperties GetSampleCellProperties(string sampleCellPath)
        {
            SampleCellProperties result = null;
            // Check if this sample cell exists.
            if (projectManager.HasSampleCellProperty(sampleCellPath))
            {
                result = projectManager.GetSampleCellProperty(sampleCellPath);
            }

            return result;
        }

        /// <summary>
        /// Picks the sample cell with the latest effectiveTimestamp by sorting the pairs in
        /// ascending order and taking the last key. For timestamps 1, 3 and 2 the order becomes 1,
        /// 2, 3, and the key paired with 3 is returned. Returns an empty string when there are
        /// none, which OpenProject and the current-calibration lookups treat as nothing to
        /// configure.
        /// </summary>
        public string GetCurrentSampleCellPath()
        {
            var sampleCells = projectManager.GetSampleCellProperties();
            string path = "";
            if (sampleCells != null && sampleCells.Count > 0)
            {

                sampleCells.Sort(
                    delegate (KeyValuePair<string, SampleCellProperties> firstPair, KeyValuePair<string, SampleCellProperties> nextPair)
                {
                    return firstPair.Value.effectiveTimestamp.CompareTo(nextPair.Value.effectiveTimestamp);
                });
                path = sampleCells.Last().Key;
            }
            return path;
        }

        /// <summary>
        /// Delegates to the project manager and logs whatever it returns under this method's name.
        /// </summary>
        public IList<DOCError> ValidateSampleCellProperties(SampleCellProperties sampleCellProperties)
        {
            var result = projectManager.ValidateSampleCellProperties(sampleCellProperties);
            diagLogger.LogErrors(result, "ValidateSampleCellProperties");
            return result;
        }

        /// <summary>
        /// A null or empty path is replaced by a unique name built from the description, with
        /// "Default Cell Path" as fallback. After saving, the hardware gets the sample length and
        /// slot sign at once; if the cell's current calibration file can be read, it also gets the
        /// cell constant and cached temperature table. Returns the path used, or null on fatal
        /// validation errors, in which case nothing is saved or sent to the hardware.
        /// </summary>
        public string SetSampleCellProperties(string sampleCellPath, SampleCellProperties props)
        {
            if (sampleCellPath == null || sampleCellPath == "")
            {
                sampleCellPath = CreateValidFilename(props.description, projectManager.HasSampleCellProperty, "Default Cell Path");
            }
            if (!Utility.HasFatalErrors(ValidateSampleCellProperties(props)))
            {
                projectManager.SetSampleCellProperties(sampleCellPath, props);

                dilatometerSystem.SetSampleLength(props.sampleLength);
                dilatometerSystem.SetSlotMultiplier((props.sampleSlot == "R" ? 1 : -1));

                // The calibration is read from <option
                // root>/Calibrations/Cells/<cellSerialNumberId>/versions/calibration_current.cfg,
                // the name SetCellCalibration archives from, and its table comes from the sibling
                // cache folder.
                string optionRoot = optionIO.directory.GetParent(systemPath).ToString();
                string cacheDir = Path.Combine(optionRoot, "Calibrations", "Cells", props.cellSerialNumberId);

                var calibration = optionIO.cellsFolder.GetRecord(Path.Combine(cacheDir, "versions", "calibration_current.cfg"));
                // With no readable calibration, the new sample settings are applied but this
                // method leaves the earlier cell constant and table in the hardware.
                if (calibration != null)
                {
                    dilatometerSystem.SetCellConstant(calibration.cellConstant);
                    dilatometerSystem.ClearTableInterpolation();
                    dilatometerSystem.SetTemperatureInterpolation(tableInterpFactory.Invoke(Path.Combine(cacheDir, "cache", calibration.thermTableID)));
                }
            }
            else
            {
                // Failed to save property. Return null to indicate this has happened.
                sampleCellPath = null;
            }

            return sampleCellPath;

        }
        #endregion

        #region Measure Region Methods

        public IList<string> GetListOfMeasurementRegions()
        {
            return projectManager.GetMeasureRegionPaths();
        }

        /// <summary>
        /// Returns null for an unknown region path.
        /// </summary>
        public MeasurementRegion GetMeasurementRegionProperties(string regionPath)
        {
            MeasurementRegion result = null;
            // Check if this region exists.
            if (projectManager.HasMeasurementRegion(regionPath))
            {
                result = projectManager.GetMeasurementRegion(regionPath);
            }

            return result;
        }

        /// <summary>
        /// Collects the region's own checks and the project's cross-checks in one list. A throw,
        /// such as from a null region, ends collection and adds a fatal error, keeping any errors
        /// gathered before it.
        /// </summary>
        public IList<DOCError> ValidateMeasurementRegionProperties(MeasurementRegion region)
        {
            // Validate the region - need to check that all associated things exist, which is not considered by Region.Validate()
            List<DOCError> result = new List<DOCError>();
            try
            {
                result.AddRange(region.Validate());
                result.AddRange(projectManager.ValidateRegion(region));
            }
            catch (Exception ex)
            {
                result.Add(new DOCError("Unhandled exception when trying to populate MeasureReadion. Exception: " + ex.Message, DOCError.ErrorSeverity.Fatal));
            }
            diagLogger.LogErrors(result, "ValidateMeasurementRegionProperties");
            return result;
        }

        /// <summary>
        /// An empty path is replaced by a unique name from props.name, with "Region Path" as
        /// fallback. props.name is overwritten with that name so the stored record and its key
        /// agree. Returns the path, or null if validation has fatal errors and nothing was stored.
        /// </summary>
        public string SetMeasurementRegionProperties(string regionPath, MeasurementRegion props)
        {
            if (regionPath == null || regionPath == "")
            {
                regionPath = CreateValidFilename(props.name, projectManager.HasMeasurementRegion, "Region Path");
                props.name = regionPath;
            }

            if (!Utility.HasFatalErrors(ValidateMeasurementRegionProperties(props)))
            {

                projectManager.SetMeasurementRegion(regionPath, props, true);
            }
            else
            {
                regionPath = null; 
            }
            return regionPath;
        }
        #endregion

        #region Measurement Methods
        /// <summary>
        /// These three getters return the parameters of the last scan of each kind, as held in the
        /// measurement manager's scan history, not values from the defaults store.
        /// </summary>
        public TempScanParams GetDefaultScanTParams()
        {
            return measureManager.ScanHistory.lastTempScan;
        }
        public FieldScanParams GetDefaultScanHParams()
        {
            return measureManager.ScanHistory.lastFieldScan;
        }
        public ContinuousMeasureParams GetDefaultContinuousScanParams()
        {
            return measureManager.ScanHistory.lastContinuousMeasure;
        }

        /// <summary>
        /// Reports every failed check rather than stopping at the first. Bounds are inclusive: with
        /// limits of 2 K and 400 K, a start of 400 passes and 400.5 fails. A settle time of exactly
        /// zero passes, since only negative values are rejected. A throw while reading limits or
        /// parameters becomes one fatal error.
        /// </summary>
        public IList<DOCError> ValidateScanTParams(TempScanParams parms)
        {
            List<DOCError> results = new List<DOCError>();
            try
            {
                // check if scan limits are infringed upon.
                TemperatureLimits tParams = measureManager.TempLimits;
                string message;
                if (parms.Temp_SP_Start < tParams.MinTemp
                    || parms.Temp_SP_Start > tParams.MaxTemp)
                {
                    message = String.Format("Start Temperature is outside of limits. Temperature setpoint must be between {0:0.###}K and {1:0.###}K.",
                                            tParams.MinTemp,
                                            tParams.MaxTemp);
                    results.Add(new DOCError(message, DOCError.ErrorSeverity.Fatal));
                }
                if (parms.Temp_SP_Final < tParams.MinTemp
                    || parms.Temp_SP_Final > tParams.MaxTemp)
                {
                    message = String.Format("End Temperature is outside of limits. Temperature setpoint must be between {0:0.###}K and {1:0.###}K.",
                                            tParams.MinTemp,
                                            tParams.MaxTemp);
                    results.Add(new DOCError(message, DOCError.ErrorSeverity.Fatal));
                }
                if (parms.Temp_Rate < tParams.MinRate
                    || parms.Temp_Rate > tParams.MaxRate)
                {
                    message = String.Format("Temperature scan rate is outside of limits. Scan rate must be between {0:0.###}K/min and {1:0.###}K/min.",
                                            tParams.MinRate,
                                            tParams.MaxRate);
                    results.Add(new DOCError(message, DOCError.ErrorSeverity.Fatal));
                }
                if (parms.Settle_Time < 0)
                {
                    message = "Settle time must be positive.";
                    results.Add(new DOCError(message, DOCError.ErrorSeverity.Fatal));
                }
            }
            catch (Exception ex)
            {
                results.Add(new DOCError("Unhandled exception when trying to populate Scan Params. Exception: " + ex.Message, DOCError.ErrorSeverity.Fatal));
            }
            diagLogger.LogErrors(results, "ValidateScanTParams");
            return results;
            
        }

        /// <summary>
        /// Returns null when the scan was created. The checks run in this order: probe plugged in
        /// (from a status record no older than one second), no scan already running, parameters
        /// free of fatal errors, and CreateScan returning true. Only the first failing check
        /// produces an error; the validator logs the parameter details, while the caller gets the
        /// generic "Invalid parameters.".
        /// </summary>
        public DOCError StartScanT(TempScanParams parms)
        {
            DOCError result = null;
            // Check if scan is valid
            DilData rec;
            rec = dilatometerSystem.GetStatusRecord(1.0);
            if (rec.probe_status != ProbeState.Plugged_in)
            {
                result = new DOCError("Probe unplugged, cannot start scan.", DOCError.ErrorSeverity.Fatal);
            }
            else if (!measureManager.IsScanRunning())
            {
                if (!Utility.HasFatalErrors(ValidateScanTParams(parms)))
                {
                    if (!measureManager.CreateScan(parms))
                        result = new DOCError("Cannot start scan.", DOCError.ErrorSeverity.Fatal);
                }
                else
                {
                    result = new DOCError("Invalid parameters.", DOCError.ErrorSeverity.Fatal);
                }
            }
            else
            {
                result = new DOCError("Cannot start scan, a scan is already running.", DOCError.ErrorSeverity.Fatal);
            }
            diagLogger.LogError(result, "StartScanT");
            return result;
        }

        
        


        /// <summary>
        /// Field limits are symmetric: start and end setpoints must lie within plus or minus
        /// MaxField, inclusive, while the rate has its own minimum and maximum. With a MaxField of
        /// 70000 Oe, -70000 and 70000 pass and 70001 fails. As in the temperature check, every
        /// failure is collected, a zero settle time passes and any throw becomes a single fatal
        /// error.
        /// </summary>
        public IList<DOCError> ValidateScanHParams(FieldScanParams parms)
        {
            List<DOCError> results = new List<DOCError>();
            try
            {
                // check if scan limits are infringed upon.
                MagnetLimits mLimits = measureManager.FieldLimits;
                string message;
                if (parms.Field_SP_Start < -mLimits.MaxField
                    || parms.Field_SP_Start > mLimits.MaxField)
                {
                    message = String.Format("Start Field is outside of limits. Field setpoint must be between {0:0.###}Oe and {1:0.###}Oe.",
                                            -mLimits.MaxField,
                                            mLimits.MaxField);
                    results.Add(new DOCError(message, DOCError.ErrorSeverity.Fatal));
                }
                if (parms.Field_SP_Final < -mLimits.MaxField
                    || parms.Field_SP_Final > mLimits.MaxField)
                {
                    message = String.Format("End Field is outside of limits. Field setpoint must be between {0:0.###}Oe and {1:0.###}Oe.",
                                            -mLimits.MaxField,
                                            mLimits.MaxField);
                    results.Add(new DOCError(message, DOCError.ErrorSeverity.Fatal));
                }
                if (parms.Field_Rate < mLimits.MinRate
                    || parms.Field_Rate > mLimits.MaxRate)
                {
                    message =String.Format("Field scan rate is outside of limits. Scan rate must be between {0:0.###}Oe/s and {1:0.###}Oe/s.",
                                            mLimits.MinRate,
                                            mLimits.MaxRate);
                    results.Add(new DOCError(message, DOCError.ErrorSeverity.Fatal));
                }
                if (parms.Settle_Time < 0)
                {
                    message = "Settle time must be positive.";
                    results.Add(new DOCError(message, DOCError.ErrorSeverity.Fatal));
                }
            }
            catch (Exception ex)
            {
                results.Add(new DOCError("Unhandled exception when trying to populate Scan Params. Exception: " + ex.Message, DOCError.ErrorSeverity.Fatal));
            }
            diagLogger.LogErrors(results, "ValidateScanHParams");
            return results;
        }

        /// <summary>
        /// Same order of checks and null-on-success contract as StartScanT, using the field
        /// validator.
        /// </summary>
        public DOCError StartScanH(FieldScanParams parms)
        {
            DOCError result = null;

            // Check if scan is valid
            DilData rec;
            rec = dilatometerSystem.GetStatusRecord(1.0);
            if (rec.probe_status != ProbeState.Plugged_in)
            {
                result = new DOCError("Probe unplugged, cannot start scan.", DOCError.ErrorSeverity.Fatal);
            }
            else if (!measureManager.IsScanRunning())
            {
                if (!Utility.HasFatalErrors(ValidateScanHParams(parms)))
                {
                    if (!measureManager.CreateScan(parms))
                        result = new DOCError("Cannot start scan.", DOCError.ErrorSeverity.Fatal);
                }
                else
                {
                    result = new DOCError("Invalid parameters.", DOCError.ErrorSeverity.Fatal);
                }
            }
            else
            {
                result = new DOCError("Cannot start scan, a scan is already running.", DOCError.ErrorSeverity.Fatal);
            }

            
            diagLogger.LogError(result, "StartScanH");
            return result;
        }

        public IList<DOCError> ValidateContinuousScanParams(ContinuousMeasureParams parms)
        {
            List<DOCError> results = new List<DOCError>();
            try
            {
            }
            catch (Exception ex)
            {
                results.Add(new DOCError("Unhandled exception when trying to populate Scan Params. Exception: " + ex.Message, DOCError.ErrorSeverity.Fatal));
            }
            diagLogger.LogErrors(results, "ValidateContinuousScanParams");
            return results;
        }

        /// <summary>
        /// ControlMode selects between starting and ending a continuous measurement. The probe
        /// check comes first in both cases, so a stop request with the probe unplugged returns an
        /// error and leaves any scan running. A stop ends the running scan only when its type is
        /// ContinuousMeasure; otherwise, or when nothing is running, it returns null without doing
        /// anything.
        /// </summary>
        public DOCError StartContinuousScan(ContinuousMeasureParams parms)
        {
            DOCError result = null;
            // Check if scan is valid
            DilData rec;
            rec = dilatometerSystem.GetStatusRecord(1.0);
            if (rec.probe_status != ProbeState.Plugged_in)
            {
                result = new DOCError("Probe unplugged, cannot start scan.", DOCError.ErrorSeverity.Fatal);
            }
            else if (parms.ControlMode == ContinuousMeasureParams.MeasureAction.Start)
            {
                if (!measureManager.IsScanRunning())
                {
                    if (!Utility.HasFatalErrors(ValidateContinuousScanParams(parms)))
                    {
                        if (!measureManager.CreateScan(parms))
                            result = new DOCError("Cannot start scan.", DOCError.ErrorSeverity.Fatal);
                    }
                    else
                    {
                        result = new DOCError("Invalid parameters.", DOCError.ErrorSeverity.Fatal);
                    }
                }
                else
                {
                    result = new DOCError("Cannot start scan, a scan is already running.", DOCError.ErrorSeverity.Fatal);
                }
            }
            else // end the scan
            {
                // The type check keeps a stop request from ending a scan of any other type.
                if (measureManager.IsScanRunning() && typeof(ContinuousMeasure) == measureManager.GetScanType())
                {
                    measureManager.EndScan();
                }
            }
            diagLogger.LogError(result, "StartContinuousScan");
            return result;
        }

        public MeasureStatus GetMeasurementStatus()
        {
            return measureManager.GetStatus();
        }

        /// <summary>
        /// Returns null both when a running scan was aborted and when no scan was running; only an
        /// exception from the manager produces an error.
        /// </summary>
        public DOCError AbortMeasurement()
        {
            DOCError result = null;
            try
            {
                if (measureManager.IsScanRunning())
                {
                    measureManager.AbortScan();
                }
            }
            catch (Exception ex)
            {
                result = new DOCError("Could not abort scan, failed with exception: " + ex.Message, DOCError.ErrorSeverity.Fatal);
            }
            diagLogger.LogError(result, "AbortMeasurement");
            return result;
        }
        
        #endregion

        #region Baseline Table Methods

        public IList<string> GetListOfBaselineTables()
        {
            return projectManager.GetBaselineTablePaths();
        }

        /// <summary>
        /// Returns null for an unknown baseline path.
        /// </summary>
        public Baseline GetBaselineTable(string baselinePath)
        {
            Baseline result = null;
            if (projectManager.HasBaselineTable(baselinePath))
            {
                result = projectManager.GetBaselineTable(baselinePath);
            }

            return result;
        }
        /// <summary>
        /// Lists the .dat files in &lt;projectPath&gt;/baselines; a missing folder gives an empty
        /// list rather than an error.
        /// </summary>
        public IList<string> GetDirectoryOfBaselineFiles(string projectPath)
        {
            
            var results = new List<string>();
            string location = Path.Combine(projectPath, "baselines");
            if (optionIO.directory.Exists(location))
            {
                results = new List<string>(optionIO.directory.GetFiles(location, "*.dat"));
            }
            return results;
        }

        /// <summary>
        /// Loads a baseline from any project, not only the open one, when filePath has the layout
        /// &lt;project&gt;/baselines/&lt;name&gt;.dat. The extension and folder-name checks are
        /// case-sensitive, so "x.DAT" is rejected. The project is opened through projectRepFactory
        /// and the table is fetched by file name. A path of the wrong shape returns null, and so
        /// does a failure, which is also logged.
        /// </summary>
        public Baseline GetBaselineTableFromFile(string filePath)
        {
            Baseline result = null;
            string fileName = Path.GetFileName(filePath);
            string baseDir = optionIO.directory.GetParent(filePath).ToString();
            string projectDir = "";
            if (!string.IsNullOrEmpty(baseDir))
                projectDir = optionIO.directory.GetParent(baseDir).ToString();
                
            // Check that path file is .dat and is in a project and in a baseline directory.
            if (Path.GetExtension(fileName) == ".dat" && Path.GetFileName(baseDir) == "baselines" && !string.IsNullOrEmpty(projectDir))
            {
                try
                {
                    IProjectRep procRep = optionIO.projectRepFactory.Invoke(projectDir,false);
                    result = procRep.Baselines.GetRecord(fileName);
                }
                catch(Exception ex)
                {
                    Logger.LogError(new DOCError("Could not load baseline table. Failed with exception: " + ex.Message, DOCError.ErrorSeverity.Fatal),"GetBaselineTableFromFile");
                }
            }
            return result;

        }

        /// <summary>
        /// Copies the file into the open project's baselines folder without its regionIDs lines,
        /// then loads it by file name. If loading returns an error, the copy is deleted so the
        /// folder does not keep a table that failed to load, and the error is returned. An
        /// exception from the copy, for example when the destination name already exists,
        /// propagates to the caller.
        /// </summary>
        public DOCError ImportBaselineTable(string fileLocation)
        { 
            DOCError result = null;
            if(optionIO.@file.Exists(fileLocation))
            {
                string file = Path.GetFileName(fileLocation);
                if (!string.IsNullOrEmpty(file))
                {
                    string projectLocation = Path.Combine(projectManager.ProjectPath, "baselines", file);
                    CopyBaseline(fileLocation, projectLocation);
                    result = projectManager.LoadBaselineTable(file);
                    if (result != null)
                    {
                        optionIO.@file.Delete(projectLocation);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the filtered lines to a temporary file and then moves that file into place, so
        /// the destination only appears once the whole copy is written. Every line containing
        /// "regionIDs" anywhere is dropped and all other lines are copied in order. The finally
        /// block deletes the temporary file only if it still exists, which happens when reading,
        /// writing or the move failed.
        /// </summary>
        private void CopyBaseline(string fileFrom, string fileTo)
        {
            // Copy the baseline file, leaving out the regionIDs lines.
            string tempPath = null;
            
            try
            {
                // Generate a no regionIDs to copy in.
                tempPath = Path.GetTempFileName();
                string line;

                using (StreamReader sr = new StreamReader(fileFrom))
                {
                    using (StreamWriter sw = new StreamWriter(tempPath, false, sr.CurrentEncoding))
                    {
                        while ((line = sr.ReadLine()) != null)
                            if (!line.Contains("regionIDs"))
                                sw.WriteLine(line);
                    }
                } 
                // Move file.
                File.Move(tempPath, fileTo);
            }
            finally
            {
                if(tempPath != null && File.Exists(tempPath))
                    File.Delete(tempPath);
            }
        }
        /// <summary>
        /// Needs a path whose directory exists (see IsValidFilePath) and the table's own column
        /// checks; errors from both are gathered and logged before returning.
        /// </summary>
        public IList<DOCError> ValidateBaselineTable(string baselinePath, Baseline baseline)
        {
            List<DOCError> result = new List<DOCError>();
            // Check if tableID is a valid string.
            if (!IsValidFilePath(baselinePath))
            {
                result.Add(new DOCError("Baseline table path is malformed.", DOCError.ErrorSeverity.Fatal));
            }
            // Ensure columns exist, have the same length, and at least three define time, temperature and magnetisation.
            result.AddRange(baseline.Validate());
            diagLogger.LogErrors(result, "ValidateBaselineTable");
            return result;

        }

        /// <summary>
        /// An empty path is replaced by one made from tableID (with ".dat", as lookups expect), and
        /// tableID is set to the name. On fatal validation errors null is returned.
        /// </summary>
        public string SetBaselineTable(string baselinePath, Baseline props)
        {
            if (baselinePath == null || baselinePath == "")
            {
                baselinePath = CreateValidFilename(props.tableID, projectManager.HasBaselineTable, "Default Baseline");
                props.tableID = baselinePath;
                baselinePath += ".dat";
            }
            if (!Utility.HasFatalErrors(ValidateBaselineTable(baselinePath, props)))
            {
                projectManager.SetBaseline(baselinePath, props);
            }
            else
            {
                // Failed to save property. Return null to indicate this has happened.
                baselinePath = null;
            }
            
            
            return baselinePath;
        }

        /// <summary>
        /// Copies the stored .dat file to datafilePath; baselinePath is the key inside the
        /// project's baselines folder. Returns null on success; an unknown key, or any exception
        /// during the copy, comes back as a fatal error.
        /// </summary>
        public DOCError SaveBaselineTableToMVFile(string baselinePath, string datafilePath)
        {
            DOCError result = null;
            try
            {
                if (projectManager.HasBaselineTable(baselinePath))
                {
                    optionIO.@file.Copy(Path.Combine(projectManager.ProjectPath,"baselines",baselinePath), datafilePath);
                }
                else
                {
                    result = new DOCError("The file, " + baselinePath + " , does not exits.", DOCError.ErrorSeverity.Fatal);
                }

            }
            catch (Exception ex)
            {
                result = new DOCError("SaveBaselineTableToMVFile failed with exception: " + ex.Message, DOCError.ErrorSeverity.Fatal);
            }
            diagLogger.LogError(result, "SaveBaselineTableToMVFile");
            return result;    
        }

        /// <summary>
        /// interpolationParams is changed in place: tableName and outputPath are set here, so the
        /// caller's object carries these values afterwards. The interpolator is given the project's
        /// baselines folder to read from.
        /// </summary>
        public DOCError SaveBaselineInterpolatedTableToMVFile(string baselineID, BaselineInterpolationParams interpolationParams, string datafilePath)
        {
            DOCError result;
            if (projectManager.HasBaselineTable(baselineID))
            {
                interpolationParams.tableName = baselineID;
                interpolationParams.outputPath = datafilePath;
                try
                {
                    IBaselineInterpolator interp = baselineIterpolationFactory.Invoke(interpolationParams, Path.Combine(projectManager.ProjectPath, "baselines"));
                    result = interp.StartGeneration();// fill the temporary file with the contents of the selected Baseline Table, evenly separated according to the interpolation params.

                    // StartGeneration returns null if the process was successful.
                }
                catch (Exception ex)
                {
                    result = new DOCError("Baseline interpolation generation failed with exception: " + ex.Message, DOCError.ErrorSeverity.Fatal);
                }
                
            }
            else
            {
                result = new DOCError("Baseline table '" + baselineID + "' doesn't exist in current project.", DOCError.ErrorSeverity.Fatal);
            }
            diagLogger.LogError(result, "SaveBaselineInterpolatedTableToMVFile");
            return result;
        }

        /// <summary>
        /// Only "T" and "H", matched exactly, give defaults; any other value, including lowercase,
        /// returns null.
        /// </summary>
        public BaselineGeneratorParams GetDefaultGenerateBaselineParams(string typeTorH)
        {
            BaselineGeneratorParams result = null;
            if (typeTorH == "T")
                result = defaults.ThermBaselineTableGen;
            else if (typeTorH == "H")
                result = defaults.MagBaselineTableGen;
            return result;
        }

        /// <summary>
        /// The path is optional here: a null or empty path skips the path check, because
        /// GenerateBaselineTable makes up a path in that case.
        /// </summary>
        public IList<DOCError> ValidateGenerateBaselineTable(string baselinePath, BaselineGeneratorParams parms)
        {
            List<DOCError> result = new List<DOCError>();
            // Check the baseline path is well formed if one is given.
            if (!string.IsNullOrEmpty(baselinePath) && !IsValidFilePath(baselinePath))
            {
                result.Add(new DOCError("Baseline table path is malformed.", DOCError.ErrorSeverity.Fatal));
            }

            result.AddRange(projectManager.ValidateGenerateBaselineTable(parms));
            diagLogger.LogErrors(result, "ValidateGenerateBaselineTable");
            return result;

        }

        /// <summary>
        /// Returns "" when validation fails or no project is open, and otherwise the path written
        /// to. The parameters are cached as defaults before generation starts. With no path, a
        /// unique name is made from parms.tableName (fallback "Default Baseline"), and the full
        /// path &lt;project&gt;/baselines/&lt;name&gt;.dat is stored back into parms. The toolchain
        /// is handed to the manager before the file-writing thread is built on it.
        /// </summary>
        public string GenerateBaselineTable(string baselinePath, BaselineGeneratorParams parms)
        {
            if (Utility.HasFatalErrors(ValidateGenerateBaselineTable(baselinePath, parms)))
                return "";

            if (!string.IsNullOrEmpty(projectManager.ProjectPath))
            {
                // Cache this setting for repeated use.
                defaults.SetBaselineGenParams(parms);

                // Create a valid filename if one doesn't exist:
                if (baselinePath == null || baselinePath == "")
                {
                    var tableName = CreateValidFilename(parms.tableName, projectManager.HasBaselineTable, "Default Baseline");
                    parms.tableName = tableName;
                    baselinePath = Path.Combine(projectManager.ProjectPath, "baselines", tableName + ".dat");
                    parms.baselinePath = baselinePath;
                }
                var toolchain = toolchainFactory.CreateBaselineGenerationToolchain(parms);

                // add file output to this toolchain.

                toolchainManager.RunToolchain(toolchain);
                var fileOut = baselineGeneratorFactory.Invoke(parms, toolchain);
                // Path.Combine returns a rooted last argument unchanged, so a generated full path
                // is used as it is, while a caller's relative name such as "run1.dat" becomes
                // <project>/baselines/run1.dat.
                fileOut.StartGeneration(Path.Combine(projectManager.ProjectPath, "baselines", baselinePath));
            }
            else
            {
                // Nothing to return because there is no project path.
                baselinePath = "";
            }
            return baselinePath;
        }

        /// <summary>
        /// Names of baseline toolchains still running, as tracked by the toolchain manager.
        /// </summary>
        public IList<string> GetGeneratingBaselineTables()
        {
            return toolchainManager.GetListOfRunningBaselineToolchains();
        }
        #endregion

        #region View Methods

        public IList<string> GetListOfViews(string projectPath)
        {
            return projectManager.GetViewPaths(projectPath);
        }

        /// <summary>
        /// Only these four exact type strings give a default; any other string returns null.
        /// </summary>
        public ViewRecord GetDefaultViewProperties(string type)
        {
            ViewRecord result = null;
            switch (type)
            {
                case "Raw Dilation":
                    result = defaults.RawDilationView;
                    break;
                case "Thermal Expansion":
                    result = defaults.ThermExpView;
                    break;
                case "Magnetostriction":
                    result = defaults.MagnetostrictionView;
                    break;
                case "Merged":
                    result = defaults.MergedView;
                    break;
            }
            return result;
        }

        public ViewRecord GetViewProperties(string viewPath)
        {
            ViewRecord result = null;
            if (projectManager.HasViewRecord(viewPath))
            {
                result = projectManager.GetViewRecord(viewPath);
            }

            return result;
        }

        public IList<DOCError> ValidateViewProperties(ViewRecord props)
        {
            // If the view exists we need to validate this one but ignore its own contents when doing so.
            List<DOCError> results = props.Validate();
            results.AddRange(projectManager.ValidateViewRecord(props));
            diagLogger.LogErrors(results, "ValidateViewProperties");
            return results;
        }

        /// <summary>
        /// Handles three cases. An empty path gets a unique name from props.name. An existing path
        /// whose stored name differs from props.name is renamed: a new unique name is made, and if
        /// props validate, the record moves to that name, which is returned. Otherwise the record
        /// is saved under path. A path with no stored record returns null. On success props.name is
        /// set to the key and the props go to defaults.SetView; fatal validation errors return null
        /// and change nothing.
        /// </summary>
        public string SetViewProperties(string path, ViewRecord props)
        {
            if (path == null || path == "")
            {
                path = CreateValidFilename(props.name, projectManager.HasViewRecord, "Default View");
            }
            else
            {
                var existingRecord = projectManager.GetViewRecord(path);
                // This record doesn't exist:
                if (existingRecord == null)
                    return null;
                // This view's name has changed.
                if (existingRecord.name != props.name)
                {
                    // The new name is made before validation, so on failure it is discarded and
                    // null is returned.
                    var newPath = CreateValidFilename(props.name, projectManager.HasViewRecord, "Default View");
                    if (!Utility.HasFatalErrors(ValidateViewProperties(props)))
                    {
                        defaults.SetView(props);
                        props.name = newPath;
                        projectManager.RenameViewRecord(path, newPath, props);
                    }
                    else
                    {
                        // Failed to save property. Return null to indicate this has happened.
                        newPath = null;
                    }
                    return newPath;
                }
                
            }
            // Save this view properties so that we default to it if there is no saved record.
            if (!Utility.HasFatalErrors(ValidateViewProperties(props)))
            {
                defaults.SetView(props);
                props.name = path;
                projectManager.SetViewRecord(path, props);
            }
            else
            {
                // Failed to save property. Return null to indicate this has happened.
                path = null;
            }
            
            return path;
        }
        /// <summary>
        /// Status of view toolchains currently running; the project and shutdown guards count this
        /// list.
        /// </summary>
        public IList<ToolchainStatus> GetRunningViews()
        {
            return toolchainManager.GetListOfRunningViews();
        }

        /// <summary>
        /// Returns null unless the manager throws; the call is made whether or not such a view is
        /// running.
        /// </summary>
        public DOCError AbortView(string viewPath)
        {
            DOCError result = null;
            try
            {
                toolchainManager.AbortToolchain(viewPath);
            }
            catch (Exception ex)
            {
                result = new DOCError("AbortView failed with exception: " + ex.Message, DOCError.ErrorSeverity.Fatal);
            }
            diagLogger.LogError(result, "AbortView");
            return result;
        }

        /// <summary>
        /// Only the exact string "y" turns streaming on; any other value, including "Y", runs
        /// without it. An unknown view path or an exception becomes a fatal error; null means the
        /// toolchain was handed to the manager.
        /// </summary>
        public DOCError RunView(string viewPath, string streamingMode)
        {
            DOCError result = null;

            try
            { 
                if (projectManager.HasViewRecord(viewPath))
                {
                    toolchainManager.RunToolchain(toolchainFactory.CreateViewToolchain(viewPath, streamingMode == "y"));
                }
                else
                {
                    result = new DOCError("ViewRecord, " + viewPath + ", does not exits.", DOCError.ErrorSeverity.Fatal);
                }

            }
            catch (Exception ex)
            {
                result = new DOCError("RunView failed with exception: " + ex.Message, DOCError.ErrorSeverity.Fatal);
            }
            diagLogger.LogError(result, "RunView");
            return result;

        }
        #endregion

        #region Calibration Methods
        #region Cell Calibration

        /// <summary>
        /// Serial numbers are the names of the subfolders of &lt;option
        /// root&gt;/Calibrations/Cells, the option root being the parent of systemPath. For
        /// example, a subfolder .../Calibrations/Cells/ABC12 gives "ABC12".
        /// </summary>
        public IList<string> GetListOfCells()
        {
            string sysRoot = optionIO.directory.GetParent(systemPath).ToString();
            var cellCalibrations = new List<string>(optionIO.directory.GetDirectories(Path.Combine(sysRoot,"Calibrations","Cells")));
            var serialNumbers = new List<string>();
            foreach( string calPath in cellCalibrations)
            {
                serialNumbers.Add(Path.GetFileName(calPath));
            }

            return serialNumbers;
        }

        /// <summary>
        /// Comes from the defaults store, which is replaced on project changes.
        /// </summary>
        public CellConstGenParams GetDefaultCalcCellConstParams()
        {
            return defaults.CellConstGen;
        }

        /// <summary>
        /// Loads the reference tables on first use. The params' own checks come first, then a fatal
        /// error for each measure region missing from the project and each reference ID not among
        /// the loaded standards. Reference IDs are matched against the dictionary keys exactly, so
        /// they must be bare file names as listed, extension included.
        /// </summary>
        public IList<DOCError> ValidateCalcCellConstParams(CellConstGenParams dictionaryOfCellConstParmas)
        {
            if (this.referenceTables == null)
            {
                LoadReferenceTables();
            }
            var results = new List<DOCError>();
            
            // Basic string checking:
            results.AddRange(dictionaryOfCellConstParmas.Validate());

            // Measure Regions exist:
            if (!projectManager.HasMeasurementRegion(dictionaryOfCellConstParmas.measureRegion1Id))
            {
                results.Add(new DOCError("Measure region '" + dictionaryOfCellConstParmas.measureRegion1Id + "' does not exist in the current project.",DOCError.ErrorSeverity.Fatal));
            }

            if (!projectManager.HasMeasurementRegion(dictionaryOfCellConstParmas.measureRegion2Id))
            {
                results.Add(new DOCError("Measure region '" + dictionaryOfCellConstParmas.measureRegion2Id + "' does not exist in the current project.", DOCError.ErrorSeverity.Fatal));
            }

            // Check if reference tables exist:
            if (referenceTables == null || !referenceTables.ContainsKey(dictionaryOfCellConstParmas.referenceData1ID))
            {
                results.Add(new DOCError("Reference table '" + dictionaryOfCellConstParmas.referenceData1ID + "' does not exist in the current project.", DOCError.ErrorSeverity.Fatal));
            }
            if (referenceTables == null || !referenceTables.ContainsKey(dictionaryOfCellConstParmas.referenceData2ID))
            {
                results.Add(new DOCError("Reference table '" + dictionaryOfCellConstParmas.referenceData2ID + "' does not exist in the current project.", DOCError.ErrorSeverity.Fatal));
            }

            
            return results;
        }

        /// <summary>
        /// Refuses while a previous generator is still running. Otherwise it validates and, when
        /// there are no fatal errors, replaces the generator with a new one, which
        /// GetCalcCellConstResults then reports on. Returns the validation errors, which may hold
        /// non-fatal entries even on success.
        /// </summary>
        public IList<DOCError> CalcCellConstParams(CellConstGenParams cellConstParams)
        {
            IList<DOCError> result = new List<DOCError>();
            if (this.cellConstantGenerator != null && this.cellConstantGenerator.IsRunning())
            {
                result.Add(new DOCError("Cell constant generator is aleadly running", DOCError.ErrorSeverity.Fatal));
                return result;
            }
            // Validate parameters
            result = ValidateCalcCellConstParams(cellConstParams);
            // If parameters are OK, make a generator.
            if(!Utility.HasFatalErrors(result))
                this.cellConstantGenerator = cellConstantGenFactory.GetGenerator(cellConstParams);


            return result;
        }

        /// <summary>
        /// Reports "run_status" as "idle" before any generator was made and "running" until it
        /// completes. After that it reports "complete" with the constant under "cell_constant". A
        /// finished generator is kept and keeps reporting complete until CalcCellConstParams
        /// replaces it.
        /// </summary>
        public Dictionary<string, object> GetCalcCellConstResults()
        {
            Dictionary<string, object> results = new Dictionary<string, object>();
            if (this.cellConstantGenerator == null)
            {
                results["run_status"] = "idle";
            }
            else
            {
                if (this.cellConstantGenerator.IsComplete())
                {
                    results["run_status"] = "complete";
                    results["cell_constant"] = cellConstantGenerator.GetConstant();

                }
                else
                {
                    results["run_status"] = "running";
                }
            }
            return results;
        }

        /// <summary>
        /// Builds a CalVersion for every calibration key of every cell serial number, each key
        /// joined under &lt;option root&gt;/Calibrations/Cells. With a region list, only
        /// calibrations of cells used by those regions are kept: each known region leads to its
        /// sample cell and that cell's serial number. The serial numbers go into a set, so two
        /// regions on one cell add it once. Unknown region names are ignored, an empty list yields
        /// no calibrations, and null means no filtering.
        /// </summary>
        public IList<CalVersion> GetListOfCellCalibrations(IList<string> listOfRegionNames)
        {
            // This section collects all the cell paths that exist:
            string baseDir = optionIO.directory.GetParent(systemPath).ToString();
            IList<string> cellSerialNumbers = GetListOfCells();

            List<CalVersion> allCalibrations = new List<CalVersion>();
            foreach (string serialNumber in cellSerialNumbers)
            {
                IList<string> cellCalibrations = optionIO.cellsFolder.GetKeys(serialNumber);
                foreach (string calibration in cellCalibrations)
                    allCalibrations.Add(new CalVersion(Path.Combine(baseDir, "Calibrations", "Cells", calibration), optionIO));
            }
            
            // now we limit that if we have a list of regions:
            List<CalVersion> filteredCalibrations = new List<CalVersion>();
            if (listOfRegionNames != null)
            {
                // Get the name of every cell serial number used by these:
                HashSet<string> cellsUsed = new HashSet<string>();

                foreach (string regionName in listOfRegionNames)
                {
                    // Region names are used as keys as given; the probe version strips the
                    // directory first.
                    string regionPath = regionName;
                    if (projectManager.HasMeasurementRegion(regionPath))
                    {
                        string samplePropPath = projectManager.GetMeasurementRegion(regionPath).samplePropertiesID;
                        cellsUsed.Add(projectManager.GetSampleCellProperty(samplePropPath).cellSerialNumberId);
                    }
                }

                foreach (CalVersion calibration in allCalibrations)
                {
                    if (cellsUsed.Contains(calibration.SerialNumber))
                        filteredCalibrations.Add(calibration);
                }
            }
            else // no filtering.
            {
                foreach (CalVersion calibration in allCalibrations)
                {
                    filteredCalibrations.Add(calibration);
                }
            }
            return filteredCalibrations;
        }

        /// <summary>
        /// Returns null when the cell store has no record for this path.
        /// </summary>
        public CellCalibration GetCellCalibration(string cellCalibrationPath)
        {
            
            CellCalibration result = null;
            if (optionIO.cellsFolder.HasRecord(cellCalibrationPath))
            {
                result = optionIO.cellsFolder.GetRecord(cellCalibrationPath);
            }

            return result;
        }

        /// <summary>
        /// Takes the newest sample cell's cell serial number and returns the first of that serial's
        /// calibration keys that matches the "_current.cfg" pattern, ignoring case. Returns "" when
        /// there is no sample cell or no key matches.
        /// </summary>
        public string GetCurrentCellCalibrationPath()
        {
            string sampleCellPath = GetCurrentSampleCellPath();
            string result = "";
            if (sampleCellPath != "")
            {
                SampleCellProperties props = projectManager.GetSampleCellProperty(sampleCellPath);
                string cellSerialNumber = props.cellSerialNumberId;
                var regex = new Regex(@"^.*_current.cfg", RegexOptions.IgnoreCase);
                var dirs = optionIO.cellsFolder.GetKeys(cellSerialNumber);
                foreach (string keyPath in dirs)
                {
                    if (regex.IsMatch(keyPath))
                    {
                        result = keyPath;
                        break;
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Needs the serial number's versions folder to exist; otherwise nothing is written and a
        /// fatal error is returned. The steps run in order: archive the current file under its
        /// creation time, load the new calibration's temperature table and cell constant into the
        /// hardware, then save the new record. If a step throws partway, the current file may
        /// already be archived while the new record is still unsaved.
        /// </summary>
        public DOCError SetCellCalibration(CellCalibration cellCalibration)
        { 
            DOCError result = null;

            string baseDir = optionIO.directory.GetParent(systemPath).ToString();
            string serialPath = Path.Combine(baseDir, "Calibrations", "Cells", cellCalibration.serialNumber);
            string versionPath = Path.Combine(serialPath, "versions");
            string cachePath = Path.Combine(serialPath, "cache");

            if (optionIO.directory.Exists(versionPath))
            {
                // move version to new location
                string currentPath = Path.Combine(versionPath, "calibration_current.cfg");
                CellCalibration curProps = optionIO.cellsFolder.GetRecord(currentPath);
                var culture = System.Globalization.CultureInfo.InvariantCulture;
                // The current file is archived under a name stamped with its own creation time.
                // The stamp is an eight-digit date, a dash and a six-digit 24-hour time, formatted
                // with the invariant culture so the name does not change with the machine's
                // locale.
                // A serial number's first calibration has no current file to archive.
                if (optionIO.@file.Exists(currentPath))
                {
                    string newName = curProps.creationTime.ToString("yyyyMMdd-HHmmss", culture);
                    string newPath = Path.Combine(versionPath, "calibration_" + newName + ".cfg");
                    // The move happens only when the current file exists; curProps, read just
                    // before, supplies the creation time used in the archive name.
                    optionIO.@file.Move(currentPath, newPath);
                }

                // load specified table
                if (!string.IsNullOrEmpty(cachePath))
                {
                    dilatometerSystem.ClearTableInterpolation();
                    dilatometerSystem.SetTemperatureInterpolation(new MELSADEX.TableInterpolation(Path.Combine(cachePath, cellCalibration.thermTableID)));
                    dilatometerSystem.SetCellConstant(cellCalibration.cellConstant);
                }

                // save new cal (saving this last is safest because it is the name read by GetCurrentCalibration, where all errors are suppressed.)
                optionIO.cellsFolder.SetRecord(cellCalibration);
            }
            else
            {
                result = new DOCError("Calibration serial number '" + cellCalibration.serialNumber + "' does not exist.", DOCError.ErrorSeverity.Fatal);
            }
            diagLogger.LogError(result, "SetCellCalibration");
            return result;
        }

        #endregion

        #region Probe Calibration

        /// <summary>
        /// Probe serial numbers are the subfolder names of &lt;option root&gt;/Calibrations/Probes.
        /// </summary>
        public IList<string> GetListOfProbes()
        {
            string sysRoot = optionIO.directory.GetParent(systemPath).ToString();
            var probeCalibrations = new List<string>(optionIO.directory.GetDirectories(Path.Combine(sysRoot, "Calibrations", "Probes")));
            var serialNumbers = new List<string>();
            foreach (string calPath in probeCalibrations)
            {
                serialNumbers.Add(Path.GetFileName(calPath));
            }

            return serialNumbers;
        }
        /// <summary>
        /// Every .cfg file in each probe's versions folder becomes a CalVersion, so archived and
        /// current files are both listed. Filtering works as for cells, through region, sample cell
        /// and probeSerialNumberId. The difference is that each region path is cut to its file name
        /// first, so full paths and bare names both match. Null means no filtering, and an empty
        /// list yields none.
        /// </summary>
        public IList<CalVersion> GetListOfProbeCalibrations(IList<string> listOfRegionPaths)
        {
            // This section collects all the cell paths that exist:
            string baseDir = optionIO.directory.GetParent(systemPath).ToString();
            IList<string> probeSerialNumbers = GetListOfProbes();

            List<CalVersion> allCalibrations = new List<CalVersion>();
            foreach (string serialNumber in probeSerialNumbers)
            {
                var versionPaths = optionIO.directory.GetFiles(Path.Combine(baseDir,"Calibrations","Probes",serialNumber,"versions"),"*.cfg");
                foreach (var versionPath in versionPaths)
                    allCalibrations.Add(new CalVersion(versionPath, optionIO));
            }

            // now we limit that if we have a list of regions:
            List<CalVersion> filteredCalibrations = new List<CalVersion>();
            if (listOfRegionPaths != null)
            {
                // Get the name of every probe serial number used by these:
                HashSet<string> probesUsed = new HashSet<string>();

                foreach (string regionName in listOfRegionPaths)
                {
                    string regionKey = Path.GetFileName(regionName);
                    if (projectManager.HasMeasurementRegion(regionKey))
                    {
                        string samplePropPath = projectManager.GetMeasurementRegion(regionKey).samplePropertiesID;
                        probesUsed.Add(projectManager.GetSampleCellProperty(samplePropPath).probeSerialNumberId);
                    }
                }

                foreach (CalVersion calibration in allCalibrations)
                {
                    if (probesUsed.Contains(calibration.SerialNumber))
                        filteredCalibrations.Add(calibration);
                }
            }
            else // no filtering.
            {
                foreach (CalVersion calibration in allCalibrations)
                {
                    filteredCalibrations.Add(calibration);
                }
            }
            return filteredCalibrations;
        }

        /// <summary>
        /// Returns null when the probe store has no record for this path.
        /// </summary>
        public ProbeCalibration GetProbeCalibration(string probeCalibrationPath)
        {
            ProbeCalibration result = null;
            if (optionIO.probesFolder.HasRecord(probeCalibrationPath))
            {
                result = optionIO.probesFolder.GetRecord(probeCalibrationPath);
            }

            return result;
        }

        /// <summary>
        /// Same lookup as GetCurrentCellCalibrationPath, using the newest sample cell's probe
        /// serial number and the probe store.
        /// </summary>
        public string GetCurrentProbeCalibrationPath()
        {
            string sampleCellPath = GetCurrentSampleCellPath();
            string result = "";
            if (sampleCellPath != "")
            {
                SampleCellProperties props = projectManager.GetSampleCellProperty(sampleCellPath);
                string probeSerialNumber = props.probeSerialNumberId;
                var regex = new Regex(@"^.*_current.cfg", RegexOptions.IgnoreCase);
                var dirs = optionIO.probesFolder.GetKeys(probeSerialNumber);
                foreach (string keyPath in dirs)
                {
                    if (regex.IsMatch(keyPath))
                    {
                        result = keyPath;
                        break;
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Archives the current file and saves the new record in the same way as
        /// SetCellCalibration, but changes nothing in the hardware and does not log its result. An
        /// unknown serial number, meaning no versions folder, returns a fatal error and writes
        /// nothing.
        /// </summary>
        public DOCError SetProbeCalibration(ProbeCalibration probeCalibration)
        {
            DOCError result = null;

            string baseDir = optionIO.directory.GetParent(systemPath).ToString();
            string versionPath = Path.Combine(baseDir, "Calibrations", "Probes", probeCalibration.serialNumber, "versions");

            if (optionIO.directory.Exists(versionPath))
            {
                // move version to new location
                string currentPath = Path.Combine(versionPath, "calibration_current.cfg");
                ProbeCalibration curProps = optionIO.probesFolder.GetRecord(currentPath);
                var culture = System.Globalization.CultureInfo.InvariantCulture;
                // Same archive naming as for cells: the creation time of the current file,
                // formatted with the invariant culture.
                // A serial number's first calibration has no current file to archive.
                if (optionIO.@file.Exists(currentPath))
                {
                    string newName = curProps.creationTime.ToString("yyyyMMdd-HHmmss", culture);
                    string newPath = Path.Combine(versionPath, "calibration_" + newName + ".cfg");
                    optionIO.@file.Move(currentPath, newPath);
                }

                optionIO.probesFolder.SetRecord(probeCalibration);
            }
            else
            {
                result = new DOCError("Probe serial number '"+probeCalibration.serialNumber+ "' does not exist.", DOCError.ErrorSeverity.Fatal);
            }
            return result;
        }

        #endregion
        #region Reference Table

        /// <summary>
        /// Each entry has "description" from the table and "path" holding the bare file name used
        /// as the key. That is the form GetReferenceTable and the cell-constant params look up.
        /// </summary>
        public IList<Dictionary<string, string>> GetListOfReferenceTables()
        {
            if (this.referenceTables == null)
            {
                LoadReferenceTables();
            }
            var results = new List<Dictionary<string, string>>();
            if (this.referenceTables != null)
            {
                Dictionary<string, string> refTableData;
                foreach (KeyValuePair<string, Reference> refTableKeyVal in this.referenceTables)
                {
                    refTableData = new Dictionary<string, string>();
                    refTableData["description"] = refTableKeyVal.Value.description;
                    refTableData["path"] = refTableKeyVal.Key;
                    results.Add(refTableData);
                }
            }
            return results;
        }

        /// <summary>
        /// The directory part is dropped first, so a full path and a bare file name find the same
        /// table. Returns null for an unknown name.
        /// </summary>
        public Reference GetReferenceTable(string referencePath)
        {
            referencePath = Path.GetFileName(referencePath);
            Reference result = null;
            if (this.referenceTables == null)
            {
                LoadReferenceTables();
            }

            if (this.referenceTables != null && this.referenceTables.ContainsKey(referencePath))
            {
                result = this.referenceTables[referencePath];
            }

            return result;
        }
        #endregion
        #endregion  // Calibration Methods

        #region System Commands and Status

        /// <summary>
        /// Get the most recent status record for the dilatometer system, no older than the given age in seconds.
        /// </summary>
        public DilData GetLastStatusRecord(double maxAgeInSecs)
        {
            return dilatometerSystem.GetStatusRecord(maxAgeInSecs);
        }

        /// <summary>
        /// Passes the hardware's chamber status through unchanged.
        /// </summary>
        public Dictionary<string, string> GetChamberStatus()
        {
            return dilatometerSystem.GetChamberStatus();
        }

        /// <summary>
        /// Returns null on success; a false result and an exception both become fatal errors.
        /// Unlike the scan methods, the chamber commands do not log their result.
        /// </summary>
        public DOCError CloseChamber()
        {
            DOCError result = null;
            try
            {
                if (!dilatometerSystem.CloseChamber())
                    result = new DOCError("Close Chamber failed.", DOCError.ErrorSeverity.Fatal);
            }
            catch(Exception ex)
            {
                result = new DOCError("Close Chamber failed with exception: "+ex.Message, DOCError.ErrorSeverity.Fatal);
            }
            return result;
        }

        public DOCError OpenChamber()
        {
            DOCError result = null;
            try
            {
                if (!dilatometerSystem.OpenChamber())
                    result = new DOCError("Open Chamber failed.", DOCError.ErrorSeverity.Fatal);
            }
            catch (Exception ex)
            {
                result = new DOCError("Open Chamber failed with exception: " + ex.Message, DOCError.ErrorSeverity.Fatal);
            }
            return result;
        }

        /// <summary>
        /// Same contract as the chamber commands above.
        /// </summary>
        public DOCError GoToRoomTemperature()
        {
            DOCError result = null;
            try
            {
                if (!dilatometerSystem.GoToRoomTemperature())
                    result = new DOCError("Go to room temperature failed.", DOCError.ErrorSeverity.Fatal);
            }
            catch (Exception ex)
            {
                result = new DOCError("GoToRoomTemperature failed with exception: " + ex.Message, DOCError.ErrorSeverity.Fatal);
            }
            return result;
        }
        #endregion

        #region Built in System Test

        /// <summary>
        /// Allowed difference between cell and base temperature, as a percentage of the base
        /// temperature.
        /// </summary>
        private static readonly double MAX_TEMP_DIFF_PERC = 1.0;
        /// <summary>
        /// Largest allowed magnitude of fractional_imbalance, in ppm; the bound itself fails.
        /// </summary>
        private static readonly int MAX_IMBALANCE = 500000;
        /// <summary>
        /// Runs a self test of the cell and probe: temperatures, imbalance, probe connection and PID loop.
        /// </summary>
        public IList<TestResult> RunCellAndProbeTest()
        {
            // Takes one status record, no older than a second, and judges four things from it in a
            // fixed order: temperature difference, imbalance, probe connection and PID mode. An
            // unplugged probe returns a single failed result at once, without initialising the
            // module. The module is initialised in standard acquisition after the record is read,
            // so the checks below all use that earlier record.
            List<TestResult> results = new List<TestResult>();
            string expVal;
            string actVal;
            // We do need to ensure the smoother isn't just returning an old value. Even though it will start with a smoothed value.
            DilData rec = dilatometerSystem.GetStatusRecord(1.0);
            if (rec.probe_status == ProbeState.Plugged_in)
            {
                dilatometerSystem.Module.InitModule(AcquisitionMode.Standard); // this allows us to record imbalance.
            }
            else // Exit early if probe is unplugged
            {
                results.Add(new TestResult(Disposition.fail, "Probe unplugged"));
                return results;
            }


            // Test magnitude of difference between system and cell temperature.
            expVal = string.Format("{0:0.###} K", rec.cell_temperature);
            actVal = string.Format("{0:0.###} (+/- {1:0.##}%)", rec.base_temperature, MAX_TEMP_DIFF_PERC);
            // For example, a base of 300 K and a cell of 302 K give 100 * 2 / 300 = 0.667%, below
            // 1%, so the test passes; a cell of 304 K gives 1.33% and fails. A NaN base
            // temperature, or a base of zero, makes the percentage NaN or infinite, which fails
            // the comparison and lands in the fail branch.
            double temp_diff_perc = 100.0 * Math.Abs(rec.base_temperature - rec.cell_temperature) / rec.base_temperature;
            string message;
            // NaN is tested first because every comparison with NaN is false, so without this test
            // a NaN cell temperature would fall into the "greater than" message.
            if (double.IsNaN(rec.cell_temperature))
            {
                message = string.Format("The cell temperature ({0}), is invalid.",
                                        rec.cell_temperature);
                results.Add(new TestResult(Disposition.fail, message, expVal, actVal));
            }
            else if (temp_diff_perc < MAX_TEMP_DIFF_PERC)
            {
                message = string.Format("The difference between the cell temperature ({0:0.###}K) and system temperature ({1:0.###}K) is less than {2:0.##}%",
                                        rec.cell_temperature,
                                        rec.base_temperature,
                                        MAX_TEMP_DIFF_PERC);
                results.Add(new TestResult(Disposition.pass, message, expVal, actVal));
            }
            else
            {
                message = string.Format("The difference between the cell temperature ({0:0.###}K) and system temperature ({1:0.###}K) is greater than {2:0.##}%", 
                                        rec.cell_temperature, 
                                        rec.base_temperature, 
                                        MAX_TEMP_DIFF_PERC);
                results.Add(new TestResult(Disposition.fail, message, expVal, actVal));
            }

            // check PPM imbalance is a sensible number           
            expVal = string.Format("{0:0.###} ppm", rec.fractional_imbalance);
            actVal = string.Format("Magnitude less than {0:0.###}", MAX_IMBALANCE);
            // The magnitude is compared, so -499999 ppm passes, while 500000 of either sign fails
            // because the bound is exclusive.
            if (double.IsNaN(rec.fractional_imbalance))
            {
                message = string.Format("The imbalance ({0}), is invalid.", rec.fractional_imbalance);
                results.Add(new TestResult(Disposition.fail, message, expVal, actVal));
            }
            else if (Math.Abs(rec.fractional_imbalance) < MAX_IMBALANCE)
            {
                message = string.Format("The magnitude of imbalance ({0:0.###} ppm) is less than {1:0.###} ppm", rec.fractional_imbalance,MAX_IMBALANCE);
                results.Add(new TestResult(Disposition.pass, message, expVal, actVal));
            }
            else
            {
                message = String.Format("The magnitude of imbalance ({0:0.###} ppm) is greater than {1:0.###} ppm", rec.fractional_imbalance, MAX_IMBALANCE);
                results.Add(new TestResult(Disposition.fail, message, expVal, actVal));
            }

            // test if probe is plugged in.
            if (rec.probe_status == ProbeState.Plugged_in)
            {
                message = "Probe plugged in";
                results.Add(new TestResult(Disposition.pass, message));
            }
            else
            {
                message = "Probe unplugged";
                results.Add(new TestResult(Disposition.fail, message));
            }

            // Test if the PID loop is closed.            
            if (rec.pid_mode == "Off")
            {
                message = "PID loop open";
                results.Add(new TestResult(Disposition.fail, message));
            }
            else
            {
                message = "PID loop closed";
                results.Add(new TestResult(Disposition.pass, message));
            }

            return results;
        }

        /// <summary>
        /// The controller applies no temperature smoothing of its own, so there is no type to offer.
        /// </summary>
        public IList<string> GetTemperatureSmoothingTypes()
        {
            return new List<string>();
        }

        /// <summary>
        /// Returns null when shutdown may proceed; it runs the same scan-then-view checks as the
        /// project methods.
        /// </summary>
        public DOCError CanShutdown()
        {
            DOCError result = null;
            if (measureManager.IsScanRunning())
            {
                result = new DOCError("Cannot shutdown the option controller while a scan is running.", DOCError.ErrorSeverity.Fatal);
            }
            else if (toolchainManager.GetListOfRunningViews().Count > 0)
            {
                result = new DOCError("Cannot shutdown the option controller while a view is running.", DOCError.ErrorSeverity.Fatal);
            }
            return result;
        }
        #endregion
        #endregion Public Methods

        #region File IO Methods

        /// <summary>
        /// Passes the name, an existence check for that kind of record and a fallback name straight
        /// to Utility.CreateValidFilename, which decides how the name is built.
        /// </summary>
        private String CreateValidFilename(string name, Func<string, bool> testFunc, string defaultPath)
        {
            return Utility.CreateValidFilename(name, testFunc, defaultPath);
        }
        
        /// <summary>
        /// Verifies that a requested value is a valid filename.
        /// </summary>
        /// <param name="testPath">Requested filepath</param>
        /// <returns>A boolean flagging whether this is a valid path.</returns>
        private bool IsValidFilePath(string testPath)
        {
            // A path is valid when it can be resolved and its directory exists. Path.GetFullPath
            // resolves relative paths against the process's current directory, so a bare name such
            // as "t.dat" passes whenever that directory exists. Any exception while resolving the
            // path or reading the file name returns false, and the file itself need not exist.
            string directory;
            try
            {
                directory = Path.GetDirectoryName(Path.GetFullPath(testPath));
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (PathTooLongException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            string filename = "";
            try
            {
                filename = Path.GetFileName(testPath);
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            if (directory == null || !optionIO.directory.Exists(directory))
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Loads the reference tables from the Standards folder.
        /// </summary>
        private void LoadReferenceTables()
        {
            // Wrap any file reading errors and simply don't load reference information if this fails.
            try
            {
                // The dictionary is created before any file is read, so after a failure it is
                // empty or partly filled rather than null, and the callers that load on null do
                // not try again. Nothing in this class clears it, so the standards read first are
                // kept for the controller's lifetime.
                this.referenceTables = new Dictionary<string, Reference>();
                string projectRoot = Directory.GetParent(systemPath).ToString();
                var refFilePaths = new List<string>(optionIO.directory.GetFiles(Path.Combine(projectRoot, "Standards"), "*.dat"));
                foreach (string filePath in refFilePaths)
                {
                    var dilFile = optionIO.standardsFolder.GetRecord(Path.GetFileName(filePath));
                    // Keys are bare file names, matching what GetReferenceTable and the
                    // cell-constant checks look up.
                    this.referenceTables[Path.GetFileName(filePath)] = dilFile;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged as fatal but not rethrown, so callers simply see fewer
                // reference tables, or none.
                diagLogger.LogError(new DOCError("LoadReferenceTables failed with exception: " + ex.Message, DOCError.ErrorSeverity.Fatal), "LoadReferenceTables");
            }

        }
        #endregion File IO Methods
    }
}
