/*
 * Holds the open project in memory as a ProjectRecord and keeps it in step with the project folder
 * on disk through an IProjectRep. Each changed view, sample/cell property, measurement region and
 * baseline record is written back through that folder. Load reads every table into a candidate
 * record and validates it against the calibration folders, the reference tables and the raw
 * datafile's timestamp range. Only then does it swap the record in and start a new background
 * indexer on raw/data.sjson. Loading, setters and validators share the _sync lock, and most
 * members cut a path down to its file name before using it as a table key.
 */
using DatafileIndexer;
using DilatometerOptionController.IO;
using DilatometerOptionController.IO.Project;
using DilatometerOptionController.Records;
using BRIRIREX.Logger.Interfaces;
using SystemWrapper;
using MELSADEX;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DatfileRecordAccess;
using Newtonsoft.Json;

namespace DilatometerOptionController
{
    /// <summary>
    /// Manages opened project current state and modification interface
    /// </summary>
    class ProjectManager : IProjectManager
    {
        #region Data Members

        /// <summary>
        /// Supplies the effective timestamp for a sample/cell property record the first time it is
        /// added; later saves keep the stored one.
        /// </summary>
        private readonly ITimestampProvider timestampProvider;
        /// <summary>
        /// Folder access for the open project. It is assigned only after a load passes validation,
        /// so setters that write through it need a project loaded first.
        /// </summary>
        private IProjectRep projectFolderRep;
        /// <summary>
        /// Guards ProjectPath, ProjectRec and the indexer across load, close, the setters and the
        /// validators.
        /// </summary>
        private readonly object _sync = new object();
        private readonly IDilatometerOptionFileIO optionIO;
        /// <summary>
        /// File names of the records in the standards folder, read once in the constructor.
        /// Reference IDs in views and baseline generator parameters are checked against this list,
        /// so standards added later are not seen by this instance.
        /// </summary>
        private readonly List<string> referenceTableNames;
        /// <summary>
        /// Builds a reader over the raw datafile and its index. It is used to compare last
        /// timestamps, check region bounds and fetch records around region edges.
        /// </summary>
        private Func<DatfileRecordAccess.AccessPaths, IDatfileRecordAccess> datfileAccessFactory;
        /// <summary>
        /// Builds the background indexer for a project's datafile; a new one is made on each
        /// successful load.
        /// </summary>
        readonly Func<IndexPaths, IDOCErrorLogger, IDatafileIndexer> datfileIndexerFactory;
        /// <summary>
        /// Opens a thermometer interpolation table by file path; each table is disposed after one
        /// use.
        /// </summary>
        readonly Func<string, ITableInterpolation> tableInterpFactory;
        /// <summary>
        /// Indexer for the loaded project; stopped on Close, and stopped again before it is
        /// replaced on a successful load.
        /// </summary>
        IDatafileIndexer indexer;
        bool simulating;
        /// <summary>
        /// Receives errors and diagnostics that are not returned to a caller, such as rejected
        /// regions and failures while deriving region properties.
        /// </summary>
        readonly IDOCErrorLogger diagnosticLogger;

        #endregion

        #region Construction / Initialization

        /// <summary>
        /// No project is open after construction: ProjectPath is empty and ProjectRec is an empty
        /// record until Load succeeds.
        /// </summary>
        public ProjectManager(string basePath, ITimestampProvider tsProvider, IDilatometerOptionFileIO optionIO, Func<DatfileRecordAccess.AccessPaths, IDatfileRecordAccess> datfileAccessFactory, Func<IndexPaths, IDOCErrorLogger, IDatafileIndexer> datfileIndexerFactory, Func<string, ITableInterpolation> tableInterpFactory, IDOCErrorLogger diagnosticLogger, bool _simulating = false)
        {
            timestampProvider = tsProvider;
            this.optionIO = optionIO;
            BasePath = basePath;
            // An empty path marks that no project has been loaded yet.
            ProjectPath = "";
            ProjectRec = new ProjectRecord();
            referenceTableNames = new List<string>();
            // Only the file name of each key is kept, since reference IDs are compared against
            // file names.
            foreach (var key in optionIO.standardsFolder.GetKeys())
            {
                referenceTableNames.Add(Path.GetFileName(key));
            }
            this.datfileAccessFactory = datfileAccessFactory;
            this.datfileIndexerFactory = datfileIndexerFactory;
            this.tableInterpFactory = tableInterpFactory;
            this.simulating = _simulating;
            this.diagnosticLogger = diagnosticLogger;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Folder of the open project. It is set at the start of a load and restored to its
        /// previous value when that load fails.
        /// </summary>
        public string ProjectPath { get; private set; }

        /// <summary>
        /// Install root; cell and probe calibrations are resolved under BasePath/Calibrations.
        /// </summary>
        public string BasePath { get; private set; }

        public IDilatometerOptionFileIO OptionIO => optionIO;

        /// <summary>
        /// Raised by CreateProject when the requested project folder already exists.
        /// </summary>
        internal class ProjectErrorException : Exception
        {
            public ProjectErrorException(string msg) : base(msg) { }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads with create set, so the folder factory makes a new project folder at path. The
        /// returned error list is discarded; only exceptions reach the caller.
        /// </summary>
        public void CreateProject(string path)
        {
            try
            {
                // Close runs first, so even a failed create leaves ProjectRec empty.
                Close();
                Load(path, true);
            }
            catch (Exception ex)
            {
                // A folder that already exists shows up as an IOException with the message
                // "directory exists", wrapped (twice) by the container that builds the project
                // folder. It is turned into a user-facing project error; anything else is rethrown.
                if (ex.GetBaseException() is IOException && ex.GetBaseException().Message == "directory exists")
                    throw new ProjectErrorException("The requested project name already exists.");
                throw ex;
            }
        }

        /// <summary>
        /// Opens an existing project. The returned list holds the load errors, and the validation
        /// errors when validation fails; the project is switched only when neither stage finds a
        /// fatal error.
        /// </summary>
        public List<DOCError> Load(string path)
        {
            return Load(path, false);
        }

        /// <summary>
        /// Re-reads the open project folder and replaces ProjectRec with what the disk now holds;
        /// the error list is discarded.
        /// </summary>
        public void Reload()
        {
            Load(ProjectPath, false);
        }

        /// <summary>
        /// Builds a complete new ProjectRecord before touching the current one. Sample/cell
        /// properties must load before regions, because each region picks its sample properties
        /// from that table. A fatal load or validation error leaves ProjectRec and the folder
        /// unchanged and puts the previous ProjectPath back.
        /// </summary>
        private List<DOCError> Load(string path, bool create = false)
        {
            var errors = new List<DOCError>();
            lock (_sync)
            {
                //backup values incase we don't load properly
                var currentPath = ProjectPath;
                try
                {
                    // ProjectPath is switched to the new folder before anything is read, because
                    // ValidateRegion and SetMeasurementRegionProperties build the datafile and
                    // index paths from ProjectPath. Without this they would check regions against
                    // the previous project's data. The saved currentPath puts it back when
                    // the load fails.
                    ProjectPath = path;
                    // Both files sit in the project's raw folder; ValidateRegion and
                    // SetMeasurementRegionProperties rebuild the same pair from ProjectPath.
                    var indexPath = Path.Combine(ProjectPath, "raw", "data.idx");
                    var datfilePath = Path.Combine(ProjectPath, "raw", "data.sjson");
                    // check index file for integrity. If the last indexed datapoint doesn't match the datafile, delete the idx so the indexer rebuilds.
                    if (File.Exists(indexPath))
                    {
                        // A reader is built over the existing pair only to compare the last
                        // timestamps they report.
                        var fileAccess = datfileAccessFactory.Invoke(new AccessPaths(datfilePath, indexPath));
                        // The notice added below is Informational, which is not fatal, so the load
                        // goes on after the index is deleted.
                        if (fileAccess.GetLastTimestamp() != fileAccess.GetLastTimestampFromRawfile())
                        {
                            File.Delete(indexPath);
                            errors.Add(new DOCError(
                                "Data index file is corrupted, rebuilding. Temperature and field ranges will show incorrectly until index file is complete. Reload project after completed rebuild.",
                                DOCError.ErrorSeverity.Informational));
                        }
                    }

                    // This empty record is replaced by the folder's own record in
                    // LoadProjectRecord; the table loaders then fill that record.
                    ProjectRecord projRec = new ProjectRecord();
                    // With create true the factory is asked to make the folder; an existing folder
                    // surfaces as the IOException that CreateProject checks for.
                    var folder = optionIO.projectRepFactory.Invoke(path, create);
                    LoadProjectRecord(folder, ref projRec);
                    errors.AddRange(LoadSampleAndCellPropertiesTable(folder, projRec));
                    errors.AddRange(LoadMeasurementRegionsTable(folder, projRec));
                    errors.AddRange(LoadViewTable(folder, projRec));
                    errors.AddRange(LoadBaselineTable(folder, projRec));
                    // DON'T start the indexer when doing a fatal load!
                    if (errors.HasFatalErrors()) { ProjectPath = currentPath; return errors; }

                    List<DOCError> valErrors;
                    // Validation runs on the candidate record and folder, not on ProjectRec, so
                    // the current project stays usable if it fails.
                    if (ValidateProject(folder, projRec, out valErrors))
                    {
                        // Done
                        Close();
                        // The record's ID is the project folder path passed in.
                        projRec.ID = path;
                        ProjectRec = projRec;
                        projectFolderRep = folder;
                        // The old indexer is stopped before the reference is replaced, so the
                        // earlier instance does not run alongside the new one.
                        if (indexer != null) indexer.StopIndexing();
                        // The new indexer works on the datafile and index of the project just
                        // loaded.
                        indexer = datfileIndexerFactory.Invoke(new IndexPaths(datfilePath, indexPath), diagnosticLogger);
                        indexer.StartIndexing();
                    }
                    else
                    {
                        // Validation errors go back to the caller while the previous ProjectRec
                        // and folder stay open.
                        ProjectPath = currentPath;
                        errors.AddRange(valErrors);
                    }
                }
                catch (Exception ex)
                {
                    // The container wraps the folder's DirectoryNotFoundException; anything else
                    // goes on to the caller, with the previous path back in place.
                    ProjectPath = currentPath;
                    if (!(ex.GetBaseException() is DirectoryNotFoundException)) throw;
                    // A missing directory comes back as a fatal DOCError carrying the innermost
                    // exception's message.
                    errors.Add(new DOCError(ex.GetBaseException().Message, DOCError.ErrorSeverity.Fatal));
                }
            }
            return errors;
        }

        /// <summary>
        /// Empties ProjectRec and stops indexing; ProjectPath and projectFolderRep keep their
        /// values until the next successful load.
        /// </summary>
        public void Close()
        {
            lock (_sync)
            {
                ProjectRec = new ProjectRecord();
                if (indexer != null) indexer.StopIndexing();
            }
        }

        /// <summary>
        /// The key is looked up exactly as given; this accessor does not cut the path down to its
        /// file name.
        /// </summary>
        public bool HasViewRecord(string path)
        {
            return ProjectRec.viewTable.ContainsKey(path);
        }

        public ViewRecord GetViewRecord(string path)
        {
            // Only the file-name part of path is used as the key.
            path = Path.GetFileName(path);
            return ProjectRec.viewTable[path];
        }

        /// <summary>
        /// Stamps the record with its name and the current project path. It writes the record to
        /// the folder only when it is new or not Equal to the stored one, so saving an unchanged
        /// view causes no disk write.
        /// </summary>
        public void SetViewRecord(string path, ViewRecord rec)
        {
            lock (_sync)
            {
                path = Path.GetFileName(path);
                rec.ID = path;
                rec.projectID = ProjectPath;
                // Either condition means the view is new or changed, and only then are memory and
                // disk updated.
                if (!ProjectRec.viewTable.ContainsKey(path) || !ProjectRec.viewTable[path].Equals(rec))
                {
                    ProjectRec.viewTable[path] = rec;
                    projectFolderRep.Views.SetRecord(rec);
                }
            }
        }

        /// <summary>
        /// Renames a view in memory, in the folder and on its .dat file, then points every merged
        /// view that referenced the old name at the new one. All of this runs under the lock, so
        /// other locked members see either the old state or the finished rename.
        /// </summary>
        public void RenameViewRecord(string path, string newPath, ViewRecord rec)
        {
            lock (_sync)
            {
                path = Path.GetFileName(path);
                newPath = Path.GetFileName(newPath);
                // The record takes the new name as its ID before it is saved.
                rec.ID = newPath;
                rec.projectID = ProjectPath;
                ProjectRec.viewTable[newPath] = rec;
                projectFolderRep.Views.SetRecord(rec);
                // The old folder entry and table key are removed only after the new ones are in
                // place.
                projectFolderRep.Views.RemoveRecord(path);
                ProjectRec.viewTable.TryRemove(path, out _);
                // handle Dat File
                var datFilePath = Path.Combine(ProjectPath, path + ".dat");
                // A .dat file named after the view in the project folder, if present, is moved to
                // follow the rename.
                if (optionIO.file.Exists(datFilePath))
                {
                    // move that file
                    string newDatFilePath = Path.Combine(ProjectPath, newPath + ".dat");
                    optionIO.file.Move(datFilePath, newDatFilePath);
                }
                // handle merges that use this view record
                foreach (var kvp in ProjectRec.viewTable)
                {
                    if (kvp.Value is MergedViewRecord merge)
                    {
                        foreach (var vPath in merge.viewPathParams)
                        {
                            // Names are compared exactly, as bare file names.
                            if (vPath.path == path)
                            {
                                vPath.path = newPath;
                                // The merge was edited in place; this assignment and SetRecord
                                // store it, once for each matching entry.
                                ProjectRec.viewTable[kvp.Key] =
                                    merge;
                                projectFolderRep.Views.SetRecord(merge);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates against the open project's folder and record.
        /// </summary>
        public List<DOCError> ValidateViewRecord(ViewRecord rec)
        {
            return ValidateViewRecord(projectFolderRep, ProjectRec, rec);
        }

        /// <summary>
        /// Collects every problem instead of stopping at the first, and every error added here is
        /// Fatal. A measure view is checked for its calibration files, regions and stream start
        /// region, with further checks when it is also an ExpanCoeffViewRecord or
        /// ThermExpViewRecord. A merged view is checked for its view names and datfile paths. Any
        /// other view type returns no errors.
        /// </summary>
        public List<DOCError> ValidateViewRecord(IProjectRep folder, ProjectRecord projRec, ViewRecord rec)
        {
            List<DOCError> errors = new List<DOCError>();
            lock (_sync)
            {
                // Validate CellCalibration
                if (rec is MeasureViewRecord)
                {
                    var mrec = (MeasureViewRecord)rec;

                    // An empty ID counts as missing, so a measure view needs both a cell and a
                    // probe calibration file that the folders know.
                    if (string.IsNullOrEmpty(mrec.cellCalibrationVersionID) ||
                        !optionIO.cellsFolder.HasRecord(mrec.cellCalibrationVersionID))
                        errors.Add(new DOCError("The cell calibration file '" + mrec.cellCalibrationVersionID +
                                                "' specified in view record '" +
                                                rec.name + "', does not exist.", DOCError.ErrorSeverity.Fatal));

                    // Validate ProbeCalibration
                    if (string.IsNullOrEmpty(mrec.probeCalibrationVersionID) ||
                        !optionIO.probesFolder.HasRecord(mrec.probeCalibrationVersionID))
                        errors.Add(new DOCError("The probe calibration file '" + mrec.probeCalibrationVersionID +
                                                "' specified in view record '" +
                                                rec.name + "', does not exist.", DOCError.ErrorSeverity.Fatal));

                    // An empty region list is fatal by itself; otherwise each ID must be a key of
                    // the measurement region table.
                    if (mrec.measureRegionIds.Length > 0)
                    {
                        // Validate List of measureRegionIds
                        foreach (var measureRegionId in mrec.measureRegionIds)
                        {
                            if (!projRec.measurementRegionTable.ContainsKey(measureRegionId))
                                errors.Add(new DOCError("The measurement region, '" + measureRegionId +
                                                        "' specified in view record '" +
                                                        rec.name + "', does not exist.",
                                    DOCError.ErrorSeverity.Fatal));
                        }
                    }
                    else
                    {
                        errors.Add(new DOCError("View must have defined measure region(s).",
                            DOCError.ErrorSeverity.Fatal));
                    }

                    // Validate streamStartingAt Measure Region
                    if (!(string.IsNullOrEmpty(mrec.streamStartingAt) ||
                          mrec.streamStartingAt == "Beginning of File"))
                    {
                        // An empty value and the literal 'Beginning of File' are accepted without
                        // a lookup; any other value must be a region key.
                        if (!projRec.measurementRegionTable.ContainsKey(mrec.streamStartingAt))
                            errors.Add(new DOCError("The measurement region for stream start, '" +
                                                    mrec.streamStartingAt +
                                                    "' specified in view record '" +
                                                    rec.name + "', does not exist.",
                                DOCError.ErrorSeverity.Fatal));
                    }

                    if (rec is ExpanCoeffViewRecord)
                    {
                        var erec = (ExpanCoeffViewRecord) rec;

                        // Validate baselineTableId
                        if (!string.IsNullOrEmpty(erec.baselineTableID))
                        {
                            // A baseline is optional, but when one is named it must be a key in
                            // this project's baseline table.
                            if (!projRec.baselineTableTable.ContainsKey(erec.baselineTableID))
                                errors.Add(new DOCError("The baseline table '" + erec.baselineTableID +
                                                        "' specified in view record '" + rec.name +
                                                        "', does not exist in this project.",
                                    DOCError.ErrorSeverity.Fatal));
                        }

                        if (rec is ThermExpViewRecord)
                        {
                            var therec = (ThermExpViewRecord) rec;

                            // Validate referenceDataID
                            if (!string.IsNullOrEmpty(therec.referenceDataID))
                            {
                                // Reference IDs are matched by file name against the standards
                                // list read in the constructor.
                                if (!referenceTableNames.Contains(therec.referenceDataID))
                                    errors.Add(new DOCError("The reference table '" + therec.referenceDataID +
                                                            "' specified in view record '" + rec.name +
                                                            "', does not exist.",
                                        DOCError.ErrorSeverity.Fatal));
                            }

                            // The comparison reference is optional too and follows the same rule.
                            if (!string.IsNullOrEmpty(therec.comparisonReferenceID))
                            {
                                if (!referenceTableNames.Contains(therec.comparisonReferenceID))
                                    errors.Add(new DOCError("The comparison reference table '" +
                                                            therec.comparisonReferenceID + "' specified in view record '" + rec.name +
                                                            "', does not exist.",
                                        DOCError.ErrorSeverity.Fatal));
                            }
                        }
                    }
                }
                else if (rec is MergedViewRecord)
                {
                    var mrec = rec as MergedViewRecord;
                    // Validate view paths
                    foreach (var viewParam in mrec.viewPathParams)
                    {
                        // Merged view names are checked against the folder passed in, not against
                        // the in-memory view table.
                        if (!folder.Views.HasRecord(viewParam.path))
                        {
                            errors.Add(new DOCError("The view path '" + viewParam.path +
                                                    "' specified in merge view '" + rec.name +
                                                    "', does not exist",
                                DOCError.ErrorSeverity.Fatal));
                        }
                    }
                    // Validate datfile paths
                    foreach (var datfileParam in mrec.datfilePathParams)
                    {
                        // Datfile paths are tested as given, through the file wrapper.
                        if (!optionIO.file.Exists(datfileParam.path))
                        {
                            errors.Add(new DOCError("The datfile path '" + datfileParam.path +
                                                    "' specified in merge view '" + rec.name +
                                                    "', does not exist",
                                DOCError.ErrorSeverity.Fatal));
                        }
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// With an empty path, lists the open project's view names. Otherwise it lists the
        /// subfolder names under path/views on disk, whether or not that project is open. The
        /// result is sorted by name without extension.
        /// </summary>
        public IList<string> GetViewPaths(string path)
        {
            IList<string> viewPaths = null;
            lock (_sync)
            {
                // Keys are copied under the lock, so the list does not change with later table
                // edits.
                if (string.IsNullOrEmpty(path)) viewPaths = new List<string>(ProjectRec.viewTable.Keys);
                else
                {
                    string viewsDirectoryPath = Path.Combine(path, "views");
                    if (optionIO.directory.Exists(viewsDirectoryPath))
                    {
                        // Each view is a subfolder, and only its folder name is returned.
                        var paths = new List<string>(optionIO.directory.GetDirectories(viewsDirectoryPath));
                        viewPaths = new List<string>();
                        foreach (var p in paths)
                        {
                            viewPaths.Add(Path.GetFileName(p));
                        }
                    }
                }
            }
            // A missing views folder leaves viewPaths null, and it becomes an empty list.
            if (viewPaths == null) viewPaths = new List<string>();
            // Sorting happens outside the lock on the copied list. Example: 'b.v' and 'a' come
            // back as 'a', 'b.v', since only 'a' and 'b' are compared.
            viewPaths = viewPaths.OrderBy(f => Path.GetFileNameWithoutExtension(f)).ToList();
            return viewPaths;
        }

        public bool HasSampleCellProperty(string path)
        {
            path = Path.GetFileName(path);
            return ProjectRec.sampleCellPropertyTable.ContainsKey(path);
        }

        public SampleCellProperties GetSampleCellProperty(string path)
        {
            path = Path.GetFileName(path);
            return ProjectRec.sampleCellPropertyTable[path];
        }

        /// <summary>
        /// Returns a copy of the keys that callers can hold while the table changes.
        /// </summary>
        public List<string> GetSampleCellPaths()
        {
            return new List<string>(ProjectRec.sampleCellPropertyTable.Keys);
        }
        /// <summary>
        /// ToList takes a snapshot list of the key/value pairs.
        /// </summary>
        public List<KeyValuePair<string, SampleCellProperties>> GetSampleCellProperties()
        {
            return ProjectRec.sampleCellPropertyTable.ToList();
        }
        /// <summary>
        /// The first save stamps effectiveTimestamp with the provider's current time. Later saves
        /// keep the stored timestamp, so edits do not move the point from which these properties
        /// apply. The folder is written only when the record is new or differs.
        /// </summary>
        public void SetSampleCellProperties(string path, SampleCellProperties rec)
        {
            lock (_sync)
            {
                path = Path.GetFileName(path);
                rec.ID = path; // ID is set to the path
                if (!ProjectRec.sampleCellPropertyTable.ContainsKey(path))
                {
                    rec.effectiveTimestamp = timestampProvider.GetTime();
                    ProjectRec.sampleCellPropertyTable[path] = rec;
                    projectFolderRep.SampleCells.SetRecord(rec);
                }
                else
                {
                    // preserve timestamp
                    rec.effectiveTimestamp = ProjectRec.sampleCellPropertyTable[path].effectiveTimestamp;
                    // Equality is tested after the old timestamp is copied over, so a timestamp
                    // difference alone never forces a write.
                    if (!ProjectRec.sampleCellPropertyTable[path].Equals(rec))
                    {
                        ProjectRec.sampleCellPropertyTable[path] = rec;
                        projectFolderRep.SampleCells.SetRecord(rec);
                    }
                    
                }
            }
        }

        public bool HasMeasurementRegion(string path)
        {
            path = Path.GetFileName(path);
            return ProjectRec.measurementRegionTable.ContainsKey(path);
        }

        /// <summary>
        /// Checks the region against the open project's regions.
        /// </summary>
        public List<DOCError> ValidateRegion(MeasurementRegion region)
        {
            return ValidateRegion(ProjectRec, region);
        }

        /// <summary>
        /// Runs two checks. Bounds are tested against the first and last timestamps of the raw
        /// datafile, and only when its index exists. Overlap is tested against every other region
        /// in projRec. Example: with data from 10 to 500, a region 5–200 fails the
        /// start-before-first check and 100–600 fails the end-after-last check.
        /// </summary>
        public List<DOCError> ValidateRegion(ProjectRecord projRec, MeasurementRegion region)
        {
            var errors = new List<DOCError>();
            lock (_sync)
            {
                string datfilePath = Path.Combine(ProjectPath, "raw", "data.sjson");
                // The index is data.idx beside data.sjson, the same pair Load uses.
                string indexPath = Path.ChangeExtension(datfilePath, ".idx");
                // Without an index the bounds checks are skipped and only overlap is tested.
                if (optionIO.file.Exists(indexPath))
                {
                    var fileAccess = datfileAccessFactory.Invoke(new AccessPaths(datfilePath, indexPath));

                    double firstTimestamp = fileAccess.GetFirstTimestamp();
                    double lastTimestamp = fileAccess.GetLastTimestamp();

                    if (region.startTimestamp < firstTimestamp)
                    {
                        errors.Add(new DOCError(
                            "Region '" + region.name + "' is invalid. Start point precedes the first datapoint in the datafile.",
                            DOCError.ErrorSeverity.Fatal));
                    }

                    if (region.startTimestamp > lastTimestamp)
                    {
                        errors.Add(new DOCError(
                            "Region '" + region.name + "' is invalid.  Start point is later than the last datapoint in the datafile.",
                            DOCError.ErrorSeverity.Fatal));
                    }

                    if (region.endTimestamp > lastTimestamp)
                    {
                        errors.Add(new DOCError(
                            "Region '" + region.name + "' is invalid. End point is later than the last datapoint in the datafile.",
                            DOCError.ErrorSeverity.Fatal));
                    }

                    if (region.endTimestamp < firstTimestamp)
                    {
                        errors.Add(new DOCError(
                            "Region '" + region.name + "' is invalid. End point precedes the first datapoint in the datafile.",
                            DOCError.ErrorSeverity.Fatal));
                    }
                }

                foreach (var rec in projRec.measurementRegionTable.Values)
                {
                    if (region.ID != rec.ID)
                    {
                        // Each region is treated as a closed range from start to end. It counts as
                        // overlapping when the new region's start or end falls inside an existing
                        // region, or it holds an existing region, so shared endpoints collide.
                        // Example: a new 100–200 against an existing 200–300 is rejected because
                        // 200 <= 200. The region's own ID is skipped so it can be edited in place.
                        // The break keeps it to at most one overlap error per call.
                        if ((region.startTimestamp >= rec.startTimestamp &&
                             region.startTimestamp <= rec.endTimestamp ||
                             region.endTimestamp >= rec.startTimestamp &&
                             region.endTimestamp <= rec.endTimestamp ||
                             region.startTimestamp <= rec.startTimestamp &&
                             region.endTimestamp >= rec.endTimestamp))
                        {
                            errors.Add(new DOCError(
                                "Region '" + region.name + "' is invalid. Measurement region cannot overlap existing " +
                                "measurement regions.", DOCError.ErrorSeverity.Fatal));
                            break;
                        }
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Checks the properties against the open project.
        /// </summary>
        public List<DOCError> ValidateSampleCellProperties(SampleCellProperties props)
        {
            return ValidateSampleCellProperties(ProjectRec, props);
        }

        /// <summary>
        /// Adds the record's own Validate results, then requires each non-empty cell and probe
        /// serial number to have a calibration; empty serial numbers pass here. An exception from
        /// the calibration lookups becomes a Fatal entry instead of escaping.
        /// </summary>
        public List<DOCError> ValidateSampleCellProperties(ProjectRecord projRec, SampleCellProperties props)
        {
            var errors = new List<DOCError>();
            lock (_sync)
            {
                errors.AddRange(props.Validate());
                try
                {
                    if (!string.IsNullOrEmpty(props.cellSerialNumberId) && !optionIO.cellsFolder.HasCalibration(props.cellSerialNumberId))
                        errors.Add(new DOCError("The cell serial number '" + props.cellSerialNumberId + "' does not exist.", DOCError.ErrorSeverity.Fatal));
                    if (!string.IsNullOrEmpty(props.probeSerialNumberId) && !optionIO.probesFolder.HasCalibration(props.probeSerialNumberId))
                        errors.Add(new DOCError("The probe serial number '" + props.probeSerialNumberId + "' does not exist.",
                        DOCError.ErrorSeverity.Fatal));
                }
                catch (Exception e)
                {
                    errors.Add(new DOCError($"Unhandled exception when trying to validate SampleCellProperty. Exception: {e.Message}", DOCError.ErrorSeverity.Fatal));
                }
            }
            return errors;
        }

        /// <summary>
        /// Returns region names ordered by start timestamp. Example: regions A starting at 300 and
        /// B at 100 come back as B, A.
        /// </summary>
        public List<string> GetMeasureRegionPaths()
        {

            var measurementregions = ProjectRec.measurementRegionTable.ToList();
            measurementregions.Sort((pair1, pair2) => pair1.Value.startTimestamp.CompareTo(pair2.Value.startTimestamp));
            return measurementregions.Select(kvp => kvp.Key).ToList();
        }

        public MeasurementRegion GetMeasurementRegion(string path)
        {
            path = Path.GetFileName(path);
            return ProjectRec.measurementRegionTable[path];
        }

        /// <summary>
        /// A region whose start or end is -1 is logged and dropped instead of thrown. When the
        /// region is new or changed, it is linked to the sample/cell properties in effect at its
        /// start and stored. With saveToFile it is also written, and its field and temperature are
        /// derived from the datafile; with saveToFile false only the in-memory table changes.
        /// </summary>
        public void SetMeasurementRegion(string path, MeasurementRegion rec, bool saveToFile = true)
        {
            // -1 marks an undefined timestamp here, and such a region is logged as Fatal and not
            // stored.
            if (rec.startTimestamp == -1)
            {
                diagnosticLogger.LogError(new DOCError("Can't create measurement region. Undefined start time.", DOCError.ErrorSeverity.Fatal), "SetMeasurementRegion");
                return;
            }
            if (rec.endTimestamp == -1)
            {
                diagnosticLogger.LogError(new DOCError("Can't create measurement region. Undefined end time.", DOCError.ErrorSeverity.Fatal), "SetMeasurementRegion");
                return;
            }
            lock (_sync)
            {
                
                path = Path.GetFileName(path);
                rec.ID = path;
                // An unchanged region skips the sample lookup and all writes.
                if (!ProjectRec.measurementRegionTable.ContainsKey(path) ||
                    !ProjectRec.measurementRegionTable[path].Equals(rec))
                {
                    // determine sample properties for this measurement region.
                    List<SampleCellProperties> samplePropertyList = new List<SampleCellProperties>();
                    samplePropertyList.AddRange(ProjectRec.sampleCellPropertyTable.Values);
                    // Walks the property sets in order of effective time and keeps the last one
                    // not later than the region's start. Example: sets effective at 0, 100 and 500
                    // with a region starting at 250 give the set from 100. If every set starts
                    // after the region, samplePropertiesID is left as it was.
                    foreach (var sample in samplePropertyList.OrderBy(o => o.effectiveTimestamp).ToList())
                    {
                        if (sample.effectiveTimestamp <= rec.startTimestamp) rec.samplePropertiesID = sample.ID;
                        else break;
                    }
                    ProjectRec.measurementRegionTable[path] = rec;
                    if (saveToFile)
                    {
                        projectFolderRep.Regions.SetRecord(rec);
                        // Runs after the write; it reads the region back from the table by key and
                        // updates it there.
                        SetMeasurementRegionProperties(path);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Removes the region from the in-memory table only.
        /// </summary>
        public void RemoveMeasurementRegion(string key)
        {
            ProjectRec.measurementRegionTable.TryRemove(key, out _);
        }

        /// <summary>
        /// A name with no extension is looked up as name.dat. Example: 'base1' checks 'base1.dat',
        /// while 'base1.txt' is checked as given.
        /// </summary>
        public bool HasBaselineTable(string path)
        {
            path = Path.GetFileName(path);
            if (!Path.HasExtension(path)) path = path +".dat";
            return ProjectRec.baselineTableTable.ContainsKey(path);
        }

        /// <summary>
        /// The name is used as given after the folder part is cut; no .dat is added here.
        /// </summary>
        public Baseline GetBaselineTable(string path)
        {
            path = Path.GetFileName(path);
            return ProjectRec.baselineTableTable[path];
        }

        public List<string> GetBaselineTablePaths()
        {
            return new List<string>(ProjectRec.baselineTableTable.Keys);
        }

        /// <summary>
        /// Stores and writes the baseline only when it is new or differs; its ID is its file name.
        /// </summary>
        public void SetBaseline(string path, Baseline rec)
        {
            lock (_sync)
            {
                path = Path.GetFileName(path);
                rec.ID = path; // ID is set to the path
                if (!ProjectRec.baselineTableTable.ContainsKey(path) ||
                    !ProjectRec.baselineTableTable[path].Equals(rec))
                {
                    ProjectRec.baselineTableTable[path] = rec;
                    projectFolderRep.Baselines.SetRecord(rec);
                }
            }
        }

        /// <summary>
        /// Checks baseline generator parameters: the parameters' own rules, a non-empty list of
        /// existing regions, an optional reference table, and required cell and probe calibration
        /// files. Every check runs, so the caller sees all problems together, and each error added
        /// here is Fatal.
        /// </summary>
        public List<DOCError> ValidateGenerateBaselineTable(BaselineGeneratorParams parms)
        {
            var errors = new List<DOCError>();
            lock (_sync)
            {
                // validate
                errors.AddRange(parms.Validate());

                // Validate List of measureRegionsIds
                if (parms.measureRegionIds.Length > 0)
                {
                    foreach (var measureRegionId in parms.measureRegionIds)
                    {
                        // Region IDs must be keys of the open project's table.
                        if (!ProjectRec.measurementRegionTable.ContainsKey(measureRegionId))
                            errors.Add(new DOCError("The measurement region '" + measureRegionId + "' does not exist.", DOCError.ErrorSeverity.Fatal));
                    }
                }
                else
                {
                    errors.Add(new DOCError("Generator must have defined measure region(s).", DOCError.ErrorSeverity.Fatal));
                }
                // Validate referenceDataID
                if (!string.IsNullOrEmpty(parms.referenceDataID) && !referenceTableNames.Contains(parms.referenceDataID))
                    errors.Add(new DOCError("The reference table '" + parms.referenceDataID + "' does not exist.", DOCError.ErrorSeverity.Fatal));
                // Validate CellCalibration
                if (string.IsNullOrEmpty(parms.cellCalibrationVersionID) || !optionIO.cellsFolder.HasRecord(parms.cellCalibrationVersionID))
                    errors.Add(new DOCError("The cell calibration file '" + parms.cellCalibrationVersionID + "' does not exist.", DOCError.ErrorSeverity.Fatal));
                // Validate ProbeCalibration
                if (string.IsNullOrEmpty(parms.probeCalibrationVersionID) || !optionIO.probesFolder.HasRecord(parms.probeCalibrationVersionID))
                    errors.Add(new DOCError("The probe calibration file '" + parms.probeCalibrationVersionID + "' does not exist.", DOCError.ErrorSeverity.Fatal));
            }
            return errors;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Replaced as a whole on load and on Close; the setters edit its tables in place.
        /// </summary>
        public ProjectRecord ProjectRec { get; private set; }

        /// <summary>
        /// Runs every validator over the candidate record in this order: baselines, regions,
        /// sample/cell properties, then views. Baseline problems are only Conditional, so they
        /// cannot fail the load. The result is true when no entry is fatal.
        /// </summary>
        private bool ValidateProject(IProjectRep folder, ProjectRecord rec, out List<DOCError> errors)
        {
            errors = new List<DOCError>();
            foreach (var btrec in rec.baselineTableTable.Values)
            {
                errors.AddRange(ValidateBaselineTable(btrec));
            }

            foreach (var mrrec in rec.measurementRegionTable.Values)
            {
                errors.AddRange(ValidateRegion(rec, mrrec));
            }

            foreach (var hdrec in rec.sampleCellPropertyTable.Values)
            {
                errors.AddRange(ValidateSampleCellProperties(rec, hdrec));
            }

            foreach (var vrec in rec.viewTable.Values)
            {
                errors.AddRange(ValidateViewRecord(folder, rec, vrec));
            }
            // Report any warnings and info but don't include them as errors for the return
            return !errors.HasFatalErrors();
        }

        /// <summary>
        /// Derives values for a region in the open project's record.
        /// </summary>
        private void SetMeasurementRegionProperties(string key)
        {
            SetMeasurementRegionProperties(ProjectRec, key);
        }

        /// <summary>
        /// Fills a region's start and end field and temperature from raw datafile records around
        /// its edges. It follows the region's sample properties to a cell serial number and picks
        /// that cell's calibration key matching current.cfg. It opens the calibration's thermometer
        /// table from the cell's cache folder, then reads records before the start and after the
        /// end, passing 15 to each call. Any exception is logged as Fatal instead of reaching the
        /// caller.
        /// </summary>
        private void SetMeasurementRegionProperties(ProjectRecord projRec, string key)
        {
            try
            {
                MeasurementRegion rec = projRec.measurementRegionTable[key];
                SampleCellProperties sampleprops = projRec.sampleCellPropertyTable[rec.samplePropertiesID];
                var cellsn = sampleprops.cellSerialNumberId;
                var cellSerialFolderPath = Path.Combine(BasePath, "Calibrations", "Cells", cellsn);

                // The first key matching current.cfg is used; with none, indexing [0] throws and
                // the catch below logs it.
                var regex = new Regex("^.*current.cfg");
                var cellRecKeys = optionIO.cellsFolder.GetKeys(cellsn).Where(f => regex.IsMatch(f)).ToList();
                var cellRecPath = cellRecKeys[0];
                var cellRec = optionIO.cellsFolder.GetRecord(cellRecPath);

                using (ITableInterpolation ITI = tableInterpFactory.Invoke(Path.Combine(cellSerialFolderPath, "cache", cellRec.thermTableID)))
                {
                    var datfilePath = Path.Combine(ProjectPath, "raw", "data.sjson");
                    var fileAccess = datfileAccessFactory.Invoke(new AccessPaths(datfilePath, Path.ChangeExtension(datfilePath, ".idx")));

                    // Records come back as JSON text and are parsed as a list of name/value maps.
                    var before = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(fileAccess.GetRecordsBefore(rec.startTimestamp,15));
                    var after = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(fileAccess.GetRecordsAfter(rec.endTimestamp,15));

                    // Values are set only when both sides parse to a list. Otherwise the record
                    // counts and the first and last times are logged as information.
                    if (before != null && after != null)
                    {
                        // The first record that has a field value supplies startField; later ones
                        // are ignored.
                        foreach (var dict in before)
                        {
                            if (dict != null && dict.ContainsKey("field"))
                            {
                                try
                                {
                                    // Json.NET reads whole numbers as long and others as double,
                                    // so the double cast fails for an integer field and the catch
                                    // reads it as long.
                                    rec.startField = (double) dict["field"];
                                }
                                catch (Exception)
                                {
                                    // covers the occasional long field number
                                    rec.startField = (long) dict["field"];
                                }
                                break;
                            }
                        }

                        // The first th_res value before the start is passed through the
                        // interpolation table to give startTemperature.
                        foreach (var dict in before)
                        {
                            if (dict != null && dict.ContainsKey("th_res"))
                            {
                                rec.startTemperature = ITI._YofX((double) dict["th_res"]);
                                break;
                            }
                        }

                        // The same two scans over the records after the end give endField and
                        // endTemperature.
                        foreach (var dict in after)
                        {
                            if (dict != null && dict.ContainsKey("field"))
                            {
                                try
                                {
                                    rec.endField = (double) dict["field"];
                                }
                                catch (Exception)
                                {
                                    // covers the occasional long field number
                                    rec.endField = (long) dict["field"];
                                }

                                break;
                            }
                        }

                        foreach (var dict in after)
                        {
                            if (dict != null && dict.ContainsKey("th_res"))
                            {
                                rec.endTemperature = ITI._YofX((double) dict["th_res"]);
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (before != null)
                        {
                            diagnosticLogger.LogError(new DOCError("Start Records: " + before.Count,
                                DOCError.ErrorSeverity.Informational), "SetMeasurementRegionProperties");
                            // Entries are read by their time key, so a record without one throws
                            // and reaches the outer catch.
                            if (before.Count > 0)
                            {
                                diagnosticLogger.LogError(new DOCError("First Start Record: " + before[0]["time"],
                                    DOCError.ErrorSeverity.Informational), "SetMeasurementRegionProperties");
                                diagnosticLogger.LogError(new DOCError("Last Start Record: " + before[before.Count - 1]["time"],
                                    DOCError.ErrorSeverity.Informational), "SetMeasurementRegionProperties");
                            }
                        }
                        if (after != null)
                        {
                            diagnosticLogger.LogError(new DOCError("End Records: " + after.Count,
                                DOCError.ErrorSeverity.Informational), "SetMeasurementRegionProperties");
                            if (after.Count > 0)
                            {
                                diagnosticLogger.LogError(new DOCError("First End Record: " + after[0]["time"],
                                    DOCError.ErrorSeverity.Informational), "SetMeasurementRegionProperties");
                                diagnosticLogger.LogError(new DOCError("Last End Record: " + after[after.Count - 1]["time"],
                                    DOCError.ErrorSeverity.Informational), "SetMeasurementRegionProperties");
                            }
                        }
                    }
                }
                projRec.measurementRegionTable[key] = rec;
            }
            catch (Exception e)
            {
                diagnosticLogger.LogError(new DOCError("Unhandled exception in SetMeasurementRegionProperties: " + e.Message, DOCError.ErrorSeverity.Fatal), "SetMeasurementRegionProperties");
            }
        }

        /// <summary>
        /// Takes the folder's own ProjectRecord; the table loaders then fill that object instead of
        /// a new one.
        /// </summary>
        private void LoadProjectRecord(IProjectRep folder, ref ProjectRecord projRec)
        {
            projRec = folder.ProjectRec;
        }


        /// <summary>
        /// Keys each sample/cell record by its file name without extension. JSON parse failures are
        /// Conditional and let the load go on; any other exception is Fatal and stops Load before
        /// validation.
        /// </summary>
        private List<DOCError> LoadSampleAndCellPropertiesTable(IProjectRep folder, ProjectRecord projRec)
        {
            var errors = new List<DOCError>();
            foreach (var key in folder.SampleCells.GetKeys())
            {
                try
                {
                    var rec = folder.SampleCells.GetRecord(key);
                    rec.ID = Path.GetFileNameWithoutExtension(key);
                    projRec.sampleCellPropertyTable[rec.ID] = rec;
                }
                catch (JsonReaderException ex)
                {
                    errors.Add(new DOCError("Unable to load " + key + ", Parse error: " + ex.Message, DOCError.ErrorSeverity.Conditional));
                }
                catch (Exception e)
                {
                    errors.Add(new DOCError("Unhandled exception while loading Sample and Cell Properties Table: " + e.Message, DOCError.ErrorSeverity.Fatal));
                }
            }
            return errors;
        }

        /// <summary>
        /// Each region is keyed by its file name without extension and matched to the sample
        /// properties in effect at its start. Its field and temperature are then derived from the
        /// datafile. Errors are graded as in the other loaders.
        /// </summary>
        private List<DOCError> LoadMeasurementRegionsTable(IProjectRep folder, ProjectRecord projRec)
        {
            var errors = new List<DOCError>();
            foreach (var key in folder.Regions.GetKeys())
            {
                try
                {
                    var rec = folder.Regions.GetRecord(key);
                    rec.ID = Path.GetFileNameWithoutExtension(key);

                    // determine sample properties for this measurement region.
                    List<SampleCellProperties> samplePropertyList = new List<SampleCellProperties>();
                    samplePropertyList.AddRange(projRec.sampleCellPropertyTable.Values);
                    foreach (var sample in samplePropertyList.OrderBy(o => o.effectiveTimestamp).ToList())
                    {
                        if (sample.effectiveTimestamp <= rec.startTimestamp) rec.samplePropertiesID = sample.ID;
                        else break;
                    }

                    projRec.measurementRegionTable[rec.ID] = rec;
                    // Failures here are logged by SetMeasurementRegionProperties itself and are
                    // not added to this list.
                    SetMeasurementRegionProperties(projRec, rec.ID);
                }
                catch (JsonReaderException ex)
                {
                    errors.Add(new DOCError("Unable to load " + key + ", Parse error: " + ex.Message, DOCError.ErrorSeverity.Conditional));
                }
                catch (Exception e)
                {
                    errors.Add(new DOCError("Unhandled exception while loading Measurement Region Table: " + e.Message, DOCError.ErrorSeverity.Fatal));
                }
            }
            return errors;
        }

        /// <summary>
        /// A subfolder without a view record gives a Conditional error. Each loaded view is first
        /// moved to newer cell and probe calibration versions, then stamped with the project folder
        /// and stored by folder name.
        /// </summary>
        private List<DOCError> LoadViewTable(IProjectRep folder, ProjectRecord projRec)
        {
            var errors = new List<DOCError>();
            var viewsDirectory = Path.Combine(projRec.folderLocation, projRec.title, "views");
            foreach (var key in folder.Views.GetKeys())
            {
                if (!folder.Views.HasRecord(key))
                {   // add error if view.cfg does not exist in this subdirectory
                    var v = new DOCError("View.cfg file missing in " + key + ".", DOCError.ErrorSeverity.Conditional);
                    errors.Add(v);
                }
                else
                {
                    try
                    {
                        var rec = folder.Views.GetRecord(key);
                        // Views are keyed by folder name with any extension kept, unlike sample
                        // and region keys.
                        rec.ID = Path.GetFileName(key);
                        // Calibration IDs are updated before the view is stored, so later
                        // validation checks the swapped IDs.
                        CheckViewForCellCal(folder, projRec, rec);
                        CheckViewForProbeCal(folder, projRec, rec);
                        rec.projectID = Path.Combine(projRec.folderLocation, projRec.title);
                        projRec.viewTable[rec.ID] = rec;
                    }
                    catch (JsonReaderException ex)
                    {
                        var d = new DOCError("Unable to load " + key + ", Parse error: " + ex.Message, DOCError.ErrorSeverity.Conditional);
                        errors.Add(d);
                    }
                    catch (Exception e)
                    {
                        errors.Add(new DOCError("Unhandled exception while loading View Table: " + e.Message, DOCError.ErrorSeverity.Fatal));
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Baselines are keyed by their full file name, extension included, which matches
        /// HasBaselineTable adding .dat to a bare name.
        /// </summary>
        private List<DOCError> LoadBaselineTable(IProjectRep folder, ProjectRecord projRec)
        {
            var errors = new List<DOCError>();
            foreach (var key in folder.Baselines.GetKeys())
            {
                try
                {
                    var rec = folder.Baselines.GetRecord(key);
                    rec.ID = Path.GetFileName(key);
                    // projectID is the folder location joined with the project title, the same
                    // value loaded views receive.
                    rec.projectID = Path.Combine(projRec.folderLocation, projRec.title);
                    projRec.baselineTableTable[rec.ID] = rec;
                }
                catch (JsonReaderException ex)
                {
                    errors.Add(new DOCError("Unable to load " + key + ", Parse error: " + ex.Message, DOCError.ErrorSeverity.Conditional));
                }
                catch (Exception e)
                {
                    errors.Add(new DOCError("Unhandled exception while loading Baseline Table: " + e.Message, DOCError.ErrorSeverity.Fatal));
                }
            }
            return errors;
        }


        /// <summary>
        /// Loads or refreshes one baseline of the open project by path. It returns null on success,
        /// or one DOCError graded like the bulk loader.
        /// </summary>
        public DOCError LoadBaselineTable(string filePath)
        {
            DOCError error = null;
            try
            {
                var rec = projectFolderRep.Baselines.GetRecord(filePath);
                rec.ID = Path.GetFileName(filePath);
                rec.projectID = Path.Combine(ProjectRec.folderLocation, ProjectRec.title);
                // Replaces any earlier entry with the same file name.
                ProjectRec.baselineTableTable[rec.ID] = rec;
            }
            catch (JsonReaderException ex)
            {
                error = new DOCError("Unable to load " + filePath + ", Parse error: " + ex.Message, DOCError.ErrorSeverity.Conditional);
            }
            catch (Exception e)
            {
                error = new DOCError("Unhandled exception while loading Baseline Table: " + e.Message, DOCError.ErrorSeverity.Fatal);
            }
            return error;


        }


        /// <summary>
        /// Only measure views are touched. The last underscore-separated part of the calibration
        /// ID's file name is taken as its version. When that part contains 'current', the
        /// timestamped versions of the same serial number are gathered. If the newest one is later
        /// than the project's lastModified, 'current' in the ID becomes that timestamp and the view
        /// is saved.
        /// </summary>
        private void CheckViewForCellCal(IProjectRep folder, ProjectRecord projRec, ViewRecord rec)
        {
            /*  Check for cal file version change                                                                     
            *  View record contains a reference to a particular calibration file version. Since views are saved   
            *  in with the data files for context when viewing the data. When calibration files are updated to    
            *  save new a calibration file the options controller cannot locate the referenced cal file since it  
            *  has been renamed and the views still points to the old cal file. Here we check to see if the       
            *  referenced file still exists. If it does, nothing is changed. If it has been renamed, do a swap so 
            *  that the view references the new calibration version file. Older calibration files (files where   
            *  the version id is not 'current') can be safely deleted using the options manager.
            */
            if (rec is MeasureViewRecord mrec)
            {
                var path = Path.Combine(BasePath, "Calibrations", "Cells", mrec.cellCalibrationVersionID);
                var serialNumber = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(path)));
                var version = Path.GetFileNameWithoutExtension(path);
                if (version != null)
                {
                    // Example: 'x_current' gives 'current' and 'x_v' gives 'v'. With no
                    // underscore, LastIndexOf returns -1, so nothing is removed.
                    version = version.Remove(0, version.LastIndexOf("_", StringComparison.Ordinal) + 1);
                    if (version.Contains("current"))
                    {
                        // where the version file is the current cfg file, check for timestamper files
                        var culture = CultureInfo.InvariantCulture;
                        List<DateTimeWrap> timestampedFiles = new List<DateTimeWrap>();
                        // Keys under the same serial number are scanned for their version
                        // suffixes.
                        foreach (var file in optionIO.cellsFolder.GetKeys(serialNumber))
                        {
                            var versionName = Path.GetFileNameWithoutExtension(file);
                            if (versionName != null)
                            {
                                versionName = versionName.Remove(0, versionName.LastIndexOf("_", StringComparison.Ordinal) + 1);
                                if (versionName != "current")
                                {
                                    try
                                    {
                                        // A suffix not in the exact yyyyMMdd-HHmmss form is
                                        // skipped by the empty catch.
                                        timestampedFiles.Add(new DateTimeWrap(DateTime.ParseExact(
                                            versionName,
                                            "yyyyMMdd-HHmmss", culture)));
                                    }
                                    catch (Exception) { }
                                }
                            }
                        }
                        // where there are other timestamped versions
                        if (timestampedFiles.Count > 0)
                        {
                            // Sorting and then reversing puts the newest timestamp first.
                            timestampedFiles.Sort((d1, d2) => d1.CompareTo(d2));
                            timestampedFiles.Reverse();
                            // if the current version hasn't had a datafile associated with it yet, change view to the latest timestamped version
                            if (projRec.lastModified.DateTimeInstance <
                                timestampedFiles[0].DateTimeInstance)
                            {
                                // Replace swaps every 'current' in the ID, and the changed view is
                                // written back to the folder during the load.
                                mrec.cellCalibrationVersionID = mrec.cellCalibrationVersionID.Replace("current",
                                    timestampedFiles[0].ToString("yyyyMMdd-HHmmss", culture));
                                folder.Views.SetRecord(mrec);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same check as CheckViewForCellCal, but against the probes folder and the
        /// probe calibration ID.
        /// </summary>
        private void CheckViewForProbeCal(IProjectRep folder, ProjectRecord projRec, ViewRecord rec)
        {
            /*  Check for cal file version change                                                                     
            *  View record contains a reference to a particular calibration file version. Since views are saved   
            *  in with the data files for context when viewing the data. When calibration files are updated to    
            *  save new a calibration file the options controller cannot locate the referenced cal file since it  
            *  has been renamed and the views still points to the old cal file. Here we check to see if the       
            *  referenced file still exists. If it does, nothing is changed. If it has been renamed, do a swap so 
            *  that the view references the new calibration version file. Older calibration files (files where   
            *  the version id is not 'current') can be safely deleted using the options manager.
            */
            if (rec is MeasureViewRecord mrec)
            {
                var path = Path.Combine(BasePath, "Calibrations", "Probes", mrec.probeCalibrationVersionID);
                var serialNumber = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(path)));
                var version = Path.GetFileNameWithoutExtension(path);
                if (version != null)
                {
                    version = version.Remove(0, version.LastIndexOf("_", StringComparison.Ordinal) + 1);
                    if (version.Contains("current"))
                    {
                        // where the version file is the current cfg file, check for timestamper files
                        var culture = CultureInfo.InvariantCulture;
                        List<DateTimeWrap> timestampedFiles = new List<DateTimeWrap>();
                        // Probe calibration keys under the same serial number are scanned for
                        // their version suffixes.
                        foreach (var file in optionIO.probesFolder.GetKeys(serialNumber))
                        {
                            var versionName = Path.GetFileNameWithoutExtension(file);
                            if (versionName != null)
                            {
                                versionName = versionName.Remove(0, versionName.LastIndexOf("_", StringComparison.Ordinal) + 1);
                                if (versionName != "current")
                                {
                                    try
                                    {
                                        timestampedFiles.Add(new DateTimeWrap(DateTime.ParseExact(
                                            versionName,
                                            "yyyyMMdd-HHmmss", culture)));
                                    }
                                    catch (Exception) { }
                                }
                            }
                        }
                        // where there are other timestamped versions
                        if (timestampedFiles.Count > 0)
                        {
                            timestampedFiles.Sort((d1, d2) => d1.CompareTo(d2));
                            timestampedFiles.Reverse();
                            // if the current version hasn't had a datafile associated with it yet, change view to the latest timestamped version
                            if (projRec.lastModified.DateTimeInstance <
                                timestampedFiles[0].DateTimeInstance)
                            {
                                // As with the cell ID, every 'current' in the probe ID is replaced
                                // and the view is saved.
                                mrec.probeCalibrationVersionID = mrec.probeCalibrationVersionID.Replace("current",
                                    timestampedFiles[0].ToString("yyyyMMdd-HHmmss", culture));
                                folder.Views.SetRecord(mrec);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the baseline against the open project's record.
        /// </summary>
        private IList<DOCError> ValidateBaselineTable(Baseline baselineTable)
        {
            return ValidateBaselineTable(ProjectRec, baselineTable);
        }

        /// <summary>
        /// Only the standard reference is checked, and only when it is set. A missing one is
        /// Conditional, so it never blocks a load by itself.
        /// </summary>
        private IList<DOCError> ValidateBaselineTable(ProjectRecord rec, Baseline baselineTable)
        {
            List<DOCError> errors = new List<DOCError>();
            if (!string.IsNullOrEmpty(baselineTable.standardReferenceID) &&
                !optionIO.standardsFolder.HasRecord(baselineTable.standardReferenceID))
                errors.Add(new DOCError("The standard Reference '" + baselineTable.standardReferenceID +
                                        "' specified in baseline table '" + baselineTable.ID +
                                        "', does not exist.", DOCError.ErrorSeverity.Conditional));
            return errors;
        }
        #endregion
    }
}
