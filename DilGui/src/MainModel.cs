/*
 * Acts as the model behind the main window. It holds the injected message box, dialog provider and
 * error handler, plus a DocCommunicator built from the remote server interface, and routes user
 * actions through them. Initialize must run first: it waits for the remote side to answer, derives
 * the system and project folders, loads the baseline tables and the project path, and creates the
 * dialog editors that the Handle methods use. Most Handle methods initialize an editor against a
 * dialog, show it modally, and on a true DialogResult raise PropertyChanged with tree-list names.
 * PollDocForMainDialogUpdates compares fresh remote state with the cached running measurement,
 * running views and baseline tables, and raises change events only for what differs. The Seq edit
 * and Run methods let sequence code edit scan parameters by ref and start scans without a dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Linq;
using Microsoft.VisualBasic;
using MeasurementType = DilGui.SequenceManager.MeasurementType;

using RemoteServerInterface;
using DilGui.Model.DataContainers;
using DilGui.Model;
using DilGui.Model.DialogEditors;
using DilGui.View.Sequences;
using System.Diagnostics;
using DilGui.Model.FolderSelect;
using System.Windows;
using System.Windows.Forms;
using DilGui.ViewModel;
using DilGui.ViewModel.WizardViewModels;
using System.Threading.Tasks;


namespace DilGui
{
    /// <summary>
    /// Views listen for PropertyChanged by name. Several raised names, such as ViewsTreeList,
    /// MeasurementDataTreeList and InitCalTree, are raised as plain event names and have no backing
    /// property in this class.
    /// </summary>
    public class MainModel : IMainModel, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Process exit codes. Initialize ends the process with ExitCodeInitializationError (1) if
        /// any setup step throws.
        /// </summary>
        public const int ExitCodeNoError = 0;
        public const int ExitCodeInitializationError = 1;

        /// <summary>
        /// The three Handle...Meas methods show this as information, not as an error, when no
        /// current sample/cell property path exists. They show it before any dialog is fetched.
        /// </summary>
        public const string NO_SAMPCELLPROP_SET_ERRMSG = "No Sample/Cell Property is set. Please set before attempting a measurement.";
	
        /// <summary>
        /// Used only by ViewFileInMultiVu, to display a .dat file graph after an existence check.
        /// </summary>
        private readonly IMultiVu _multiVuPtr;
        private readonly IMsgBox _msgBox;
        /// <summary>
        /// Created in the constructor from the remote server interface and shared with every editor
        /// built in Initialize. All remote reads and commands go through this one instance.
        /// </summary>
        private readonly DocCommunicator _docCommunicator;
        private readonly IDialogProvider _dialogProvider;
        /// <summary>
        /// HandleErrMsgsAndContinue receives the result of each DocCommunicator command and returns
        /// the bool that this class treats as success. The editors receive the same instance.
        /// </summary>
        private readonly IErrMsgHandler _errMsgHandler;
        private string _currentProjectPath;
        /// <summary>
        /// The cached list of running views that DoUpdateForRunningViews compares against on each
        /// poll. It is cleared when a project is opened, closed or created, and is otherwise
        /// replaced or changed in place.
        /// </summary>
        private ObservableCollection<BaseViewContainer> _runningViewsListAndProperties;
        /// <summary>
        /// The last measurement status seen by DoUpdateForCurrentRunningMeasurement. Null means no
        /// measurement was reported.
        /// </summary>
        private MeasurementStatusContainer _currentRunningMeasurement;
        /// <summary>
        /// The baseline tables known locally. DoUpdateForBaselineTables only appends to it, project
        /// changes clear it, and HandleEditBaselineTable replaces it.
        /// </summary>
        private ObservableCollection<BaselineTableContainer> _baselineTablesList;
        /// <summary>
        /// Backing fields for the status properties. UpdateStatuses overwrites all of them each
        /// time it reads a status record.
        /// </summary>
        private double _cellImbalanceForStatus;
        private double _displacementForStatus;
        private string _feedbackForStatus;
        private double _blockTemperatureForStatus;
        private double _cellTemperatureForStatus;
        private double _deltaForStatus;
        private double _fieldForStatus;

        /// <summary>
        /// Keys looked up in the dictionary that GetLastStatusRecord returns. A missing key throws
        /// inside UpdateStatuses and stops the fields after it from updating.
        /// </summary>
        private const string FRACTIONAL_IMBALANCE = "fractional_imbalance";
        private const string LINEAR_IMBALANCE = "linear_imbalance";
        private const string BASE_TEMP = "base_temperature";
        private const string CELL_TEMP = "cell_temperature";
        private const string FIELD = "field";
        private const string BASE_TEMP_STAT = "base_temperature_status";
        private const string CHAMBER_STAT = "chamber_status";
        private const string PROBE_STAT = "probe_status";
        private const string PID_MODE = "pid_mode";

        /// <summary>
        /// Display texts for FeedBackForStatus. UpdateStatuses maps the incoming pid modes Off,
        /// Coarse, Standard/Fine and Unknown onto these.
        /// </summary>
        private const string PID_MODE_OPEN = "Open";
        private const string PID_MODE_CLOSED_COARSE = "Closed, Coarse";
        private const string PID_MODE_CLOSED_STANDARD = "Closed, Standard";
        private const string PID_MODE_UNKNNOWN = "Unknown";

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the dependencies and builds the DocCommunicator. No remote call happens
        /// here, and the editors and collections stay null until Initialize runs.
        /// </summary>
        public MainModel(IMsgBox msgBox, IRemoteServerInterface remSrvrInterface, IDialogProvider dialogProvider, IErrMsgHandler errMsgHandler, IMultiVu mvPtr)
        {
	        _multiVuPtr = mvPtr;

            _msgBox = msgBox;
            _docCommunicator = new DocCommunicator(remSrvrInterface);
            _dialogProvider = dialogProvider;
            _errMsgHandler = errMsgHandler;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Must run before any handler, because the editor properties and cached collections are
        /// null until it completes. If any step throws, it reports the message and stack trace and
        /// then terminates the process with exit code 1.
        /// </summary>
        public void Initialize()
        {
            try
            {
                //for some reason the command dialog fails on the first time running it after a dialog reports missing
                //option controller for the first time.....so put in this little hack to see if maybe just waiting a bit will fix it
                bool waiting = true;
                // Retry loop of up to 100 attempts, each after a 100 ms sleep, so it waits at most
                // about 10 seconds. The first successful GetCurrentProjectPath ends it; if every
                // attempt throws, the loop still ends and setup continues with the calls below.
                int waitCnt = 0;
                while (waiting && waitCnt < 100)
                {
                    waitCnt++;
                    Thread.Sleep(100);
                    try
                    {
                        _docCommunicator.GetCurrentProjectPath();
                    }
                    catch (Exception)
                    {
                        // continue skips clearing the waiting flag, so the next pass sleeps and
                        // retries until waitCnt reaches 100.
                        continue;
                    }
                    waiting = false;
                }

                // Goes two GetParent steps up from the base directory. With a base directory of
                // C:\Sys\App\bin\ (trailing separator), the first step yields C:\Sys\App\bin and
                // the second C:\Sys\App. The folders then become C:\Sys\App\Dilatometer and
                // C:\Sys\App\Data\Dilatometer\Projects.
                string systemPathForExe = Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName;
                BaseDilSystemDirectory = systemPathForExe + "\\Dilatometer";
                BaseProjectDirectory = systemPathForExe + "\\Data\\Dilatometer\\Projects";

                // Null lets the first poll treat any reported measurement status as new and raise
                // its notifications.
                CurrentRunningMeasurement = null;
                // The running-views cache starts empty. The baseline list fetched next becomes the
                // cache the poll compares against, so tables already present at startup are never
                // reported as new.
                RunningViewsListAndProperties = new ObservableCollection<BaseViewContainer>();
                BaselineTablesList = new ObservableCollection<BaselineTableContainer>();
                //fill in running einstance variables
                BaselineTablesList = _docCommunicator.GetAllBaselineTables();
                GeneratingBaselineTablesList = new ObservableCollection<string>();
                // Seeds the snapshot of table names being generated. DoUpdateForBaselineTables
                // diffs each later fetch against this snapshot.
                GeneratingBaselineTablesList = _docCommunicator.GetListOfGeneratingBaselineTables();
                // Setting through the property raises CurrentProjectPath and its dependent
                // notifications, including IsProjectSet.
                CurrentProjectPath = _docCommunicator.GetCurrentProjectPath();
                RaisePropertyChanged("InitCalTree");

                // Every editor receives the same DocCommunicator, message box and error handler.
                // The Handle methods call these editor properties without null checks, so they
                // depend on this block having completed.
                SampleCellPropertyEditor = new SampleCellPropEditor(_docCommunicator, _msgBox, _errMsgHandler);
                RenameSampleCellPropEditor = new RenameSampleCellPropertyEditor(_docCommunicator, _msgBox, _errMsgHandler);
                ThermalExpViewEditor = new ThermalExpansionViewEditor(_docCommunicator, _msgBox, _errMsgHandler);
                MagstrictionViewEditor = new MagnetostrictionViewEditor(_docCommunicator, _msgBox, _errMsgHandler);
                RawDilViewEditor = new RawDilationViewEditor(_docCommunicator, _msgBox, _errMsgHandler);
                MergeViewsEditor = new MergeViewEditor(_docCommunicator, _msgBox, _errMsgHandler);
                RenameViewsEditor = new RenameViewEditor(_docCommunicator, _msgBox, _errMsgHandler);
                RunThermalExpMeasurementEditor = new RunThermalExpansionMeasurementEditor(_docCommunicator, _msgBox, _errMsgHandler);
                RunMagstrictionMeasurementEditor = new RunMagnetostrictionMeasurementEditor(_docCommunicator, _msgBox, _errMsgHandler);
                RunContMeasurementEditor = new RunContinuousMeasurementEditor(_docCommunicator, _msgBox, _errMsgHandler);
                ThermExpBaselineTableEditor = new ThermalExpansionBaselineTableEditor(_docCommunicator, _msgBox, _errMsgHandler);
                MagstrictionBaselineTableEditor = new MagnetostrictionBaselineTableEditor(_docCommunicator, _msgBox, _errMsgHandler);
                EditTheBaselineTableEditor = new EditBaselineTableEditor(_docCommunicator, _msgBox, _errMsgHandler);
                CalcCellConstEditor = new CalcNewCellConstEditor(_docCommunicator, _msgBox, _errMsgHandler);
                DefineNewMeasRangeEditor = new DefineNewRangeEditor(_docCommunicator, _msgBox, _errMsgHandler);
                EditMeasScanPropertiesEditor = new EditMeasScanPropertiesDialogEditor(_docCommunicator, _msgBox, _errMsgHandler);
                EditCellCalEditor = new EditCellCalibrationEditor(_docCommunicator, _msgBox, _errMsgHandler);
                EditProbeCalEditor = new EditProbeCalibrationEditor(_docCommunicator, _msgBox, _errMsgHandler);
                SeqThermalExpMeasurementEditor = new SeqThermalExpansionMeasurementEditor(_docCommunicator, _msgBox, _errMsgHandler);
                SeqMagstrictionMeasurementEditor = new SeqMagnetostrictionMeasurementEditor(_docCommunicator, _msgBox, _errMsgHandler);
                SeqContinuousMeasMeasurementEditor = new SeqContinuousMeasurementEditor(_docCommunicator, _msgBox, _errMsgHandler);
            }
            catch (Exception ex)
            {
                // Environment.Exit follows, so no code runs after this message box is closed.
                _msgBox.ShowError("Error occured attempting to start the Dilatometer Option GUI: " + Environment.NewLine +
                                 ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
                Environment.Exit(ExitCodeInitializationError);
            }
        }

        /// <summary>
        /// Returns what HandleErrMsgsAndContinue reports for the Shutdown command result, following
        /// the same success-flag pattern as the other commands.
        /// </summary>
        public bool ShutdownDoc()
        {
            return _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.Shutdown());
        }

        public void ShowErrorMessage(string errMsg)
        {
            _msgBox.ShowError(errMsg);
        }

        /// <summary>
        /// A logging failure is shown to the user instead of being thrown. Callers such as the
        /// Run...Meas methods therefore never fail because of logging.
        /// </summary>
        public void WriteToDOCErrorLog(string errMsg)
        {
            try
            {
                _docCommunicator.LogError(errMsg);
            }
            catch (Exception e)
            {
                _msgBox.ShowError("Error writing message [" + errMsg + "] to the Option Controller logfile: \n\n" + e.Message);
            }
        }

        /// <summary>
        /// Runs three independent checks in a fixed order. Each check raises its notifications only
        /// when its helper reports a change, so an unchanged poll raises nothing. The helpers use
        /// the cached collections, so Initialize must have run first.
        /// </summary>
        public void PollDocForMainDialogUpdates()
        {
            //first check if there is a measurement currently running
            bool updatedMeasStatus = DoUpdateForCurrentRunningMeasurement();
            if (updatedMeasStatus)
            {
                // The CurrentRunningMeasurement setter has already raised its own name. These two
                // names tell listeners that the status display and the measurement tree depend on
                // it.
                RaisePropertyChanged("CurrentMeasurementRunStatus");
                RaisePropertyChanged("MeasurementDataTreeList");
            }

            //second check to see if any views are currently streaming
            bool updatedViewStatus = DoUpdateForRunningViews();
            if (updatedViewStatus)
            {
                RaisePropertyChanged("RunningViewsListAndProperties");
                RaisePropertyChanged("ViewsTreeList");
            }

            //third check to see if any new baseline tables have been uploaded
            bool updatedBLTables = DoUpdateForBaselineTables();
            // A new table, a newly generating table or a table that stopped generating all count
            // as a change here.
            if (updatedBLTables)
                RaisePropertyChanged("BaselineTableTreeList");
        }

        #endregion

        #region Main View Item Lists & Containers

        /// <summary>
        /// Set in Initialize. The standards, baseline and export paths are built from these by
        /// string concatenation with backslashes.
        /// </summary>
        public string BaseDilSystemDirectory { get; set; }
        public string BaseProjectDirectory { get; set; } 

        /// <summary>
        /// On success, the cached running views and baseline tables are cleared before the path
        /// changes. The next poll then rebuilds the views and re-adds every table of the new
        /// project as new. On failure, both the cache and the path stay as they were.
        /// </summary>
        private void OpenProject(string path)
        {
            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.OpenProject(path));
            if (success)
            {
                RunningViewsListAndProperties.Clear();
                BaselineTablesList.Clear();
                CurrentProjectPath = path;
            } 
            else
            {
                string errMsg = "Unable to open project: " + path;
                _msgBox.ShowError(errMsg);
            }
        }

        /// <summary>
        /// Same pattern as OpenProject. The empty path makes IsProjectSet false.
        /// </summary>
        private void CloseProject()
        {
            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.CloseProject());
            if (success)
            {
                RunningViewsListAndProperties.Clear();
                BaselineTablesList.Clear();
                CurrentProjectPath = ""; 
            }
            else
            {
                string errMsg = "Unable to close project.";
                _msgBox.ShowError(errMsg);
            }
        }

        /// <summary>
        /// Same pattern as OpenProject: clears both caches and switches to the new path only when
        /// the remote create succeeds.
        /// </summary>
        private void CreateNewProject(string projectPath)
        {
            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.CreateNewProject(projectPath));
            if (success)
            {
                RunningViewsListAndProperties.Clear();
                BaselineTablesList.Clear();
                CurrentProjectPath = projectPath;
            }
            else
            {
                string errMsg = "Unable to create project: " + projectPath;
                _msgBox.ShowError(errMsg);
            }
        }

        /// <summary>
        /// The setter raises five notifications, including IsProjectSet and
        /// IsCurrentSampleCellPropSet, whose getters depend on the project. It raises them even
        /// when the new value equals the old one.
        /// </summary>
        public string CurrentProjectPath
        {
            get
            {
                return _currentProjectPath;
            }
            set
            {
                _currentProjectPath = value;
                RaisePropertyChanged("CurrentProjectPath");
                RaisePropertyChanged("CurrentProjDisplay");
                RaisePropertyChanged("CurrentProjectTitle");
                RaisePropertyChanged("IsProjectSet");
                RaisePropertyChanged("IsCurrentSampleCellPropSet");

            }
        }

        /// <summary>
        /// Fetched from the remote side on every read, with no caching.
        /// </summary>
        public List<string> RecentProjects
        {
            get
            {
                return _docCommunicator.GetRecentProjects();
            }
        }

        /// <summary>
        /// False for a null or empty path, for example after CloseProject sets "".
        /// </summary>
        public bool IsProjectSet
        {
            get
            {
                if (string.IsNullOrEmpty(CurrentProjectPath))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        //VIEWS
        public ObservableCollection<BaseViewContainer> ViewsList
        {
            // Builds a new collection on every read. It lists all view paths, fetches each view's
            // properties, and copies the status of a matching running entry. A path whose
            // properties fail to load is reported and skipped, so the result can be shorter than
            // the path list.
            get
            {
                ObservableCollection<BaseViewContainer> views = new ObservableCollection<BaseViewContainer>();
                ObservableCollection<string> viewPaths = _docCommunicator.GetListOfViews(null);
                ObservableCollection<ViewStatus> streamingViews = _docCommunicator.GetRunningViews();
                foreach (string filePath in viewPaths)
                {
                    //get the properties for each view
                    BaseViewContainer curViewContainer;
                    try
                    {
                        curViewContainer = _docCommunicator.GetViewProperties(filePath);
                    }
                    catch (Exception e)
                    {
                        _msgBox.ShowError("Error getting properties for view path:" + filePath + "\n\nException: " + e.Message);
                        continue;
                    }
                    // Defaults to empty so that views not running show no status. A later matching
                    // streaming entry overwrites it, and if two entries share a path, the last one
                    // wins.
                    curViewContainer.RunStatus = "";

                    //update if it is currently running or streaming to a file
                    foreach (ViewStatus curView in streamingViews)
                    {
                        if (filePath == curView.ViewPath)
                            curViewContainer.RunStatus = curView.Status;
                    }
                    views.Add(curViewContainer);
                }
                return views;
            }
        }

        /// <summary>
        /// No change notification. The poll and the handlers raise RunningViewsListAndProperties
        /// themselves after they change it.
        /// </summary>
        public ObservableCollection<BaseViewContainer> RunningViewsListAndProperties
        {
            get
            {
                return _runningViewsListAndProperties;
            }
            set
            {
                _runningViewsListAndProperties = value;
            }
        }

        //to be called in the wizard
        public BaseViewContainer GetViewProperties(string path)
        {
            // Direct pass-through; exceptions from the remote call reach the caller.
            return _docCommunicator.GetViewProperties(path);
        }

        //SAMPLE CELL PROPERTIES
        public ObservableCollection<string> SampleAndCellPropPathList
        {
            // Queried remotely on every access.
            get
            {
                return _docCommunicator.GetListOfSampleCellProperties();
            }
        }

        public SampleCellPropContainer GetSampleCellProperties(string sampleCellPath)
        {
            return _docCommunicator.GetSampleCellProperties(sampleCellPath);
        }

        /// <summary>
        /// Loads every sample/cell property container, then reorders them by EffectiveTimestamp,
        /// oldest first. An exception from any single load propagates to the reader.
        /// </summary>
        public ObservableCollection<SampleCellPropContainer> SampleCellPropsList
        {
            get
            {
                ObservableCollection<SampleCellPropContainer> sCProps = new ObservableCollection<SampleCellPropContainer>();
                foreach (string path in SampleAndCellPropPathList)
                {
                    SampleCellPropContainer sCProp = GetSampleCellProperties(path) ;
                    sCProps.Add(sCProp);
                }

                //now we need to order it according to the effective timestamp
                List<SampleCellPropContainer> propContainers = new List<SampleCellPropContainer>(sCProps);
                // Sorts a plain copy because ObservableCollection has no Sort. List.Sort is not
                // stable, so entries with equal timestamps can end up in either relative order.
                propContainers.Sort(delegate (SampleCellPropContainer t1, SampleCellPropContainer t2)
                {
                    return t1.EffectiveTimestamp.CompareTo(t2.EffectiveTimestamp);
                });

                // Moves each sorted item into position i. For example, [A(3), B(1), C(2)] sorts to
                // [B, C, A]. Moving B to 0 gives [B, A, C], moving C to 1 gives [B, C, A], and A
                // is already at 2.
                for (int i = 0; i < propContainers.Count; i++)
                {
                    sCProps.Move(sCProps.IndexOf(propContainers[i]), i);
                }

                return sCProps;
            }
        }

        //MEASUREMENT SCANS
        public bool IsCurrentSampleCellPropSet
        {
            // True when the remote side reports a non-empty current sample/cell path. The three
            // measurement handlers check this before opening their dialogs.
            get
            {
                if (String.IsNullOrEmpty(CurrentSampleCellPropPath))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Queried remotely on every access, with no local cache.
        /// </summary>
        public string CurrentSampleCellPropPath
        {
            get
            {
                return _docCommunicator.GetCurrentSampleCellPath();

            }
        }

        //returns a string list of all measurement regions (files in the measurement region folder/only folders)
        public ObservableCollection<MeasurementRegionContainer> MeasurementRegionsList
        {
            // Fetched fresh on every read.
            get
            {
                return _docCommunicator.GetAllMeasurementRegions();
            }
        }

        /// <summary>
        /// The setter raises only its own name. PollDocForMainDialogUpdates raises the related tree
        /// and status names.
        /// </summary>
        public MeasurementStatusContainer CurrentRunningMeasurement
        {
            get
            {
                return _currentRunningMeasurement;
            }
            set
            {
                _currentRunningMeasurement = value;
                RaisePropertyChanged("CurrentRunningMeasurement");
            }
        }

        //returns a populated structure for the measurement scan of a "Region" with the given path
        public MeasurementRegionContainer GetMeasurementRegion(string path)
        {
            // Direct remote lookup; failures propagate to the caller.
            return _docCommunicator.GetMeasurementRegionProperties(path);
        }

        /// <summary>
        /// Passes the status Name as the region path. The empty container created first is replaced
        /// by the lookup result.
        /// </summary>
        public MeasurementRegionContainer GetMeasurementRegionFromMeasurementStatus(MeasurementStatusContainer measStatus)
        {
            MeasurementRegionContainer measRegion = new MeasurementRegionContainer();
            measRegion = GetMeasurementRegion(measStatus.Name);
            return measRegion;
        }

        /// <summary>
        /// Case-insensitive substring match of CaptureStatus against eight words. A null status or
        /// empty text counts as not running. UNKNOWN counts as running, so the wizard stays blocked
        /// when the status cannot be determined. For example, "Waiting for time" uppercases to
        /// contain WAITING FOR and returns true.
        /// </summary>
        public bool IsMeasurementCurrentlyRunning()
        {
            MeasurementStatusContainer measStatus = _docCommunicator.GetMeasurementStatus();
            if (measStatus == null || String.IsNullOrEmpty(measStatus.CaptureStatus)) return false;
            bool measurementRunning = (measStatus.CaptureStatus.ToUpper().Contains("STARTING") ||
                    measStatus.CaptureStatus.ToUpper().Contains("TRACKING") ||
                    measStatus.CaptureStatus.ToUpper().Contains("LAGGING") ||
                    measStatus.CaptureStatus.ToUpper().Contains("RUNNING") ||
                    measStatus.CaptureStatus.ToUpper().Contains("PAUSED") ||
                    measStatus.CaptureStatus.ToUpper().Contains("WAITING FOR") ||
                    measStatus.CaptureStatus.ToUpper().Contains("CLEANING UP") ||
                    measStatus.CaptureStatus.ToUpper().Contains("UNKNOWN"));
            return measurementRunning;
        }

        /// <summary>
        /// Not the negation of IsMeasurementCurrentlyRunning. A null or empty status gives false
        /// from both, and text matching neither word set also gives false from both.
        /// </summary>
        public bool IsMeasurementFinished()
        {
            MeasurementStatusContainer measStatus = _docCommunicator.GetMeasurementStatus();
            if (measStatus == null || String.IsNullOrEmpty(measStatus.CaptureStatus)) return false;
            bool measurementIdle = (measStatus.CaptureStatus.ToUpper().Contains("IDLE") ||
                    measStatus.CaptureStatus.ToUpper().Contains("PENDING") ||
                    measStatus.CaptureStatus.ToUpper().Contains("COMPLETE"));
            return measurementIdle;
        }
        

        // BASELINE TABLES
        public ObservableCollection<BaselineTableContainer> BaselineTablesList
        {
            // No change notification. The poll appends to this list in place, while
            // HandleEditBaselineTable and Initialize replace it.
            get
            {
                return _baselineTablesList;
            }
            set
            {
                _baselineTablesList = value;
            }
        }

        //to be called in the wizard
        public BaselineTableContainer GetBaselineTable(string path)
        {
            // Direct remote lookup used by the wizard.
            return _docCommunicator.GetBaselineTable(path);
        }

        /// <summary>
        /// Snapshot of the names of tables being generated. DoUpdateForBaselineTables may replace
        /// it with a new remote list or remove names from it in place.
        /// </summary>
        public ObservableCollection<string> GeneratingBaselineTablesList
        {
            get; set;
        }

        // STD REFERENCE TABLES
        public ObservableCollection<StdRefTableContainer> StdRefTablesList
        {
            // Fetched fresh on every read.
            get
            {
               return _docCommunicator.GetAllStdRefTables();
            }
        }

        public StdRefTableContainer GetStdRefTable(string stdRefTablePath)
        {
            // Direct remote lookup of a single standard reference table.
            return _docCommunicator.GetReferenceTable(stdRefTablePath);
        }

        // STATUS BIT COLLECTIONS
        public double CellImbalanceForStatus
        {
            // This and the status properties below raise PropertyChanged on every set, even for an
            // unchanged value. UpdateStatuses sets them all each time it runs.
            get
            {
                return _cellImbalanceForStatus;
            }
            set
            {
                _cellImbalanceForStatus = value;
                RaisePropertyChanged("CellImbalanceForStatus");
            }
        }

        public double DisplacementForStatus
        {
            get
            {
                return _displacementForStatus;
            }
            set
            {
                _displacementForStatus = value;
                RaisePropertyChanged("DisplacementForStatus");
            }
        }

        /// <summary>
        /// Holds one of the PID_MODE display texts, or "" when the incoming mode was not
        /// recognized.
        /// </summary>
        public string FeedBackForStatus
        {
            get
            {
                return _feedbackForStatus;
            }
            set
            {
                _feedbackForStatus = value;
                RaisePropertyChanged("FeedBackForStatus");
            }
        }

        /// <summary>
        /// Taken from base_temperature. DeltaForStatus is derived from this value and
        /// CellTemperatureForStatus.
        /// </summary>
        public double BlockTemperatureForStatus
        {
            get
            {
                return _blockTemperatureForStatus;
            }
            set
            {
                _blockTemperatureForStatus = value;
                RaisePropertyChanged("BlockTemperatureForStatus");
            }
        }

        public double CellTemperatureForStatus
        {
            get
            {
                return _cellTemperatureForStatus;
            }
            set
            {
                _cellTemperatureForStatus = value;
                RaisePropertyChanged("CellTemperatureForStatus");
            }
        }

        /// <summary>
        /// Block temperature minus cell temperature, with its sign kept. For example, 300.5 and
        /// 299.0 give 1.5, and a warmer cell gives a negative value.
        /// </summary>
        public double DeltaForStatus
        {
            get
            {
                return _deltaForStatus;
            }
            set
            {
                _deltaForStatus = value;
                RaisePropertyChanged("DeltaForStatus");
            }
        }

        public double FieldForStatus
        {
            get
            {
                return _fieldForStatus;
            }
            set
            {
                _fieldForStatus = value;
                RaisePropertyChanged("FieldForStatus");
            }
        }

        /// <summary>
        /// Plain properties with no notification, filled by UpdateStatuses. ProbeStatus drives
        /// IsProbeUnplugged.
        /// </summary>
        public string BlockTemperatureStatus { get; set; }
        public string ChamberStatus { get; set; }
        public string ProbeStatus { get; set; }

        /// <summary>
        /// A null or empty status also counts as unplugged. For example, "Probe Unplugged" gives
        /// true, "unknown" gives true after ToUpper, and "Connected" gives false.
        /// </summary>
        public bool IsProbeUnplugged
        {
            get
            {
                // this is used to block measurements for faster feedback to the user.
                // we will always have Unknown at a minimum so return true if that case is found (and capture all unplugged cases)
                if (String.IsNullOrEmpty(ProbeStatus))
                {
                    return true;
                }
                else
                {
                    return (ProbeStatus.ToUpper().Contains("UNPLUGGED") || ProbeStatus.ToUpper().Contains("UNKNOWN"));
                }
            }
        }
        /// <summary>
        /// Reads one status record and fills the status properties in a fixed order. statusName
        /// tracks the key being read so that the error names the field that failed. Because a
        /// single try covers every field, a failure leaves earlier fields updated and later ones at
        /// their old values.
        /// </summary>
        public void UpdateStatuses()
        {
            var statusDictionary = new Dictionary<string, object>();
            // This call sits outside the try, so its own exceptions reach the caller. If it
            // returns null, the first lookup below throws and the error names
            // fractional_imbalance.
            statusDictionary = _docCommunicator.GetLastStatusRecord(2);

            //have to predefine because the exception needs it here in the scope of this method not nested in the try cast block.
            string statusName = "";

            try
            {
                //Cell Imbalance: fractional_imbalance
                statusName = FRACTIONAL_IMBALANCE;
                CellImbalanceForStatus = Convert.ToDouble(statusDictionary[statusName]);

                //Displacement: linear_imbalance
                statusName = LINEAR_IMBALANCE;
                DisplacementForStatus = Convert.ToDouble(statusDictionary[statusName]);

                //Feedback: pid
                statusName = PID_MODE;
                string feedBackStringInDoc = Convert.ToString(statusDictionary[statusName]);
                // Standard and Fine both map to the standard closed mode. An unrecognized string
                // shows an error and blanks the field, but the remaining fields are still read.
                switch (feedBackStringInDoc)
                {
                    case "Off":
                        FeedBackForStatus = PID_MODE_OPEN;
                        break;
                    case "Coarse":
                        FeedBackForStatus = PID_MODE_CLOSED_COARSE;
                        break;
                    case "Standard":
                    case "Fine":
                        FeedBackForStatus = PID_MODE_CLOSED_STANDARD;
                        break;
                    // The literal "Unknown" is used both as the incoming value and as the display
                    // text.
                    case PID_MODE_UNKNNOWN:
                        FeedBackForStatus = PID_MODE_UNKNNOWN;
                        break;
                    default:
                        _msgBox.ShowError("Error: Unrecognized PID Mode [" + feedBackStringInDoc + "].");
                        FeedBackForStatus = "";
                        break;

                }

                //Block Temp: base_temperature
                statusName = BASE_TEMP;
                BlockTemperatureForStatus = Convert.ToDouble(statusDictionary[statusName]);

                //Sample Temp: cell_temperature
                statusName = CELL_TEMP;
                CellTemperatureForStatus = Convert.ToDouble(statusDictionary[statusName]);

                //Field: field
                statusName = FIELD;
                FieldForStatus = Convert.ToDouble(statusDictionary[statusName]);

                //| Delta(B-C) | : calculated
                DeltaForStatus = _blockTemperatureForStatus - _cellTemperatureForStatus;

                //Block Status
                statusName = BASE_TEMP_STAT;
                // Convert.ToString turns a null value into an empty string. For ProbeStatus, that
                // makes IsProbeUnplugged true.
                BlockTemperatureStatus = Convert.ToString(statusDictionary[statusName]);

                //Chamber Status: chamber_status
                statusName = CHAMBER_STAT;
                ChamberStatus = Convert.ToString(statusDictionary[statusName]);

                //Probe Status: probe_status
                statusName = PROBE_STAT;
                ProbeStatus = Convert.ToString(statusDictionary[statusName]);

            }
            catch (Exception e)
            {
                // Only the first failing key is reported in each call.
                _msgBox.ShowError("Error unpacking status [" + statusName + "] from the DOC: " + e.Message);
            }
        }

        //SERIAL NUMBERS, CELL/PROBE CALS
        public ObservableCollection<string> CellSerialNumbersList
        {
            get
            {
                // Fetched remotely on every read, as is the probe list below.
                return _docCommunicator.GetListOfCells();
            }
        }

        public ObservableCollection<string> ProbeSerialNumbersList
        {
            get
            {
                return _docCommunicator.GetListOfProbes();
            }
        }

        /// <summary>
        /// Fetches every cell calibration version entry and keeps those whose SerialNumber equals
        /// the argument exactly, which is case-sensitive. It then loads each full calibration by
        /// file path. An unknown serial number returns an empty collection.
        /// </summary>
        public ObservableCollection<CellCalibrationContainer> GetListOfCellCalibrationsForSerialNumber(string serialNumber)
        {
            ObservableCollection<CellCalibrationContainer> cellCalList = new ObservableCollection<CellCalibrationContainer>();
            ObservableCollection<CalibrationVersionsContainer> cvContainers = _docCommunicator.GetListOfCellCalibrations(null);
            foreach (CalibrationVersionsContainer cvContainer in cvContainers)
            {
                if (cvContainer.SerialNumber == serialNumber)
                {
                    cellCalList.Add(_docCommunicator.GetCellCalibration(cvContainer.FilePath));
                }
            }

            return cellCalList;
        }

        /// <summary>
        /// Probe counterpart of the cell version, using the same filter-then-load steps.
        /// </summary>
        public ObservableCollection<ProbeCalibrationContainer> GetListOfProbeCalibrationsForSerialNumber(string serialNumber)
        {
            ObservableCollection<ProbeCalibrationContainer> probeCalList = new ObservableCollection<ProbeCalibrationContainer>();
            ObservableCollection<CalibrationVersionsContainer> cvContainers = _docCommunicator.GetListOfProbeCalibrations(null);
            foreach (CalibrationVersionsContainer cvContainer in cvContainers)
            {
                if (cvContainer.SerialNumber == serialNumber)
                {
                    probeCalList.Add(_docCommunicator.GetProbeCalibration(cvContainer.FilePath));
                } 
            }

            return probeCalList;
        }

        /// <summary>
        /// Fetches the whole cell version list on each call, then finds the entry by file path.
        /// </summary>
        public CalibrationVersionsContainer GetCellCalibrationVersion(string path)
        {
            ObservableCollection<CalibrationVersionsContainer> cellCalVersionList = _docCommunicator.GetListOfCellCalibrations(null);
            return FindSpecificCalibrationVersion(path, cellCalVersionList);
        }

        public CalibrationVersionsContainer GetProbeCalibrationVersion(string path)
        {
            ObservableCollection<CalibrationVersionsContainer> probeCalVersionList = _docCommunicator.GetListOfProbeCalibrations(null);
            return FindSpecificCalibrationVersion(path, probeCalVersionList);
        }

        /// <summary>
        /// Returns the first entry whose FilePath matches exactly. When none matches, it returns a
        /// new default container rather than null, so callers cannot detect a miss with a null
        /// check.
        /// </summary>
        private static CalibrationVersionsContainer FindSpecificCalibrationVersion(string path, ObservableCollection<CalibrationVersionsContainer> calVersionList)
        {
            CalibrationVersionsContainer specificCalVersion = new CalibrationVersionsContainer();
            foreach (CalibrationVersionsContainer calVersion in calVersionList)
            {
                if (calVersion.FilePath == path)
                {
                    specificCalVersion = calVersion;
                    break;
                }
            }
            return specificCalVersion;
        }

        /// <summary>
        /// Returns the first calibration for the serial number flagged IsCurrent. If none is
        /// flagged, it returns a fresh default container, never null.
        /// </summary>
        public CellCalibrationContainer GetCurrentCellCalibrationForSerialNumber(string serialNumber)
        {
            CellCalibrationContainer currentCal = new CellCalibrationContainer();
            ObservableCollection<CellCalibrationContainer> cellCalList = GetListOfCellCalibrationsForSerialNumber(serialNumber);
            foreach (CellCalibrationContainer cellCal in cellCalList)
            {
                if (cellCal.IsCurrent)
                {
                    currentCal = cellCal;
                    break;
                }
            }
            return currentCal;
        }

        /// <summary>
        /// Same as the cell version, applied to probe calibrations.
        /// </summary>
        public ProbeCalibrationContainer GetCurrentProbeCalibrationForSerialNumber(string serialNumber)
        {
            ProbeCalibrationContainer currentCal = new ProbeCalibrationContainer();
            ObservableCollection<ProbeCalibrationContainer> probeCalList = GetListOfProbeCalibrationsForSerialNumber(serialNumber);
            foreach (ProbeCalibrationContainer probeCal in probeCalList)
            {
                if (probeCal.IsCurrent)
                {
                    currentCal = probeCal;
                    break;
                }
            }
            return currentCal;
        }
        
        #endregion

        #region Handler Methods

        /// <summary>
        /// Command entry point. Exceptions become an error box, and the success flag from
        /// AbortCurrentMeasurement is not used.
        /// </summary>
        public void HandleAbortMeas(object obj)
        {
            try
            {
                //abort measurement
                AbortCurrentMeasurement();
            }
            catch (Exception e)
            {
                string message = "Error aborting current measurement Measurement.\n\nException: " + e.Message;
                _msgBox.ShowError(message);
            }
        }

        /// <summary>
        /// Returns HandleErrMsgsAndContinue's verdict on the abort command's result.
        /// </summary>
        public bool AbortCurrentMeasurement()
        {
            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.AbortMeasurement());
            return success;
        }

        /// <summary>
        /// obj must be a string view path. An exception from AbortView is rethrown to the caller,
        /// which skips the two notifications.
        /// </summary>
        public void HandleStopView(object obj)
        {
            var path = (string)obj;

            try
            {
                _docCommunicator.AbortView(path);
            }
            catch (Exception)
            {
                throw;
            }

            RaisePropertyChanged("RunningViewsListAndProperties");
            RaisePropertyChanged("ViewsTreeList");
        }

        /// <summary>
        /// Two user steps: choose a parent folder, starting at the parent of BaseProjectDirectory,
        /// then enter a name. For example, parent C:\Data\Projects and title Run1 create
        /// C:\Data\Projects\Run1.
        /// </summary>
        public void HandleNewProject(object obj)
        {
            FolderSelectDialog fsDialog = new FolderSelectDialog();
            fsDialog.Title = "Select new project's parent folder:";
            fsDialog.InitialDirectory = System.IO.Directory.GetParent(BaseProjectDirectory).FullName;
            if (fsDialog.ShowDialog(System.IntPtr.Zero))
            {
                string parentPath = fsDialog.FileName;

                // ask user for new project title
                string projTitle = Microsoft.VisualBasic.Interaction.InputBox("Input Project Name:", "Project Name", "", -1, -1);
                // InputBox returns an empty string when cancelled, so both a cancel and a blank
                // name end here without creating anything.
                if (string.IsNullOrEmpty(projTitle)) return;

                // Build the new file path from the selected parent path and the new title
                string newProjectPath = parentPath + @"\" + projTitle;

                //new project in doc
                CreateNewProject(newProjectPath);

            }
        }

        /// <summary>
        /// The dialog starts at BaseProjectDirectory, and OpenProject runs only when the user
        /// confirms a folder.
        /// </summary>
        public void HandleOpenProject(object obj)
        {
            FolderSelectDialog fsDialog = new FolderSelectDialog();
            fsDialog.Title = "Select project folder to open:";
            fsDialog.InitialDirectory = BaseProjectDirectory;
            if (fsDialog.ShowDialog(System.IntPtr.Zero))
            {
                //get file name from dialog - open project in doc
                string historyPath = fsDialog.FileName;
                OpenProject(historyPath);

            }
        }

        public void HandleOpenRecentProject(object obj)
        {
            // obj is expected to be the project path string from the recent-projects list.
            var projectpath = (string)obj;
            OpenProject(projectpath);

        }

        public void HandleCloseProject(object obj)
        {
            // Failures are reported inside CloseProject.
            CloseProject();
        }

        /// <summary>
        /// Refuses to open while IsMeasurementCurrentlyRunning is true, which includes an UNKNOWN
        /// status. Errors during construction and while the dialog runs are shown rather than
        /// thrown.
        /// </summary>
        public void HandleWizardActivate(object obj)
        {
            if(IsMeasurementCurrentlyRunning())
            {
                string errStr = "A measurement is currently running.\n\nIf you wish to open the wizard, please abort the running measurement.";
                _msgBox.ShowError(errStr);
                return;
            }

            WizardViewModel wizardViewModel;

            try
            {
                // The wizard view model receives this model as its dependency. A constructor
                // failure ends the method before any dialog is requested.
                wizardViewModel = new WizardViewModel(this);
            }
            catch (Exception e)
            {
                _msgBox.ShowError("Error starting the wizard: " + e.Message);
                return;
            }
            

            var dialog = _dialogProvider.GetWizardDialog(wizardViewModel);
            try
            {
                dialog.ShowDialog();
            }
            catch (Exception e)
            {
                _msgBox.ShowError("Error running the wizard: " + e.Message);
            }
        }

        public Dictionary<string,string> GetChamberStatusForWizard()
        {
            return _docCommunicator.GetChamberStatus();
        }
     
        public void DoWizardGoToRoomTemp()
        {
            Dictionary<string, string> chamberStatus = _docCommunicator.GetChamberStatus();

            // Reads the Chamber and Temperature keys; a missing key throws KeyNotFoundException to
            // the caller. Nothing is done while the chamber reports open.
            if (chamberStatus["Chamber"] == "open")
            {
                return;
            }

            // The command is sent only when the temperature is neither at nor already seeking room
            // temperature. If the command fails, an exception is thrown, unlike the chamber
            // methods, which show a message.
            if (chamberStatus["Temperature"] != "atRoomTemp" && chamberStatus["Temperature"] != "seekingRoomTemperature")
            {
                bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.GoToRoomTemperature());
                if (!success)
                {
                    throw (new Exception("Error occured during \"Open Chamber\" command: Could not seek to room temperature."));
                }   
            } 
        }

        /// <summary>
        /// True only for the exact text atRoomTemp; seekingRoomTemperature counts as false.
        /// </summary>
        public bool CheckIfChamberIsAtRoomTemp()
        {
            bool atRoomTemp = false;
            Dictionary<string, string> chamberStatus = _docCommunicator.GetChamberStatus();
            if (chamberStatus["Temperature"] == "atRoomTemp")
            {
                atRoomTemp = true;
            }
            return (atRoomTemp);
        }
        
        // When the chamber is still opening the chamber status dictionary returns an empty string "" - which will
        // interpret it as a closed command.
        public async void DoWizardOpenChamber()
        {
            // Because this is async void, callers cannot await it or catch its exceptions. Control
            // returns to the caller at the first await, and polling continues afterwards on the
            // captured context.
            Dictionary<string, string> chamberStatus = _docCommunicator.GetChamberStatus();

            if (chamberStatus["Chamber"] == "open")
            {
                return;
            }

            // When the chamber is already opening, the command is not sent again, and the method
            // goes straight to waiting like the normal path.
            if (chamberStatus["Chamber"] != "opening")
            {
                bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.OpenChamber());
                if (!success)
                {
                    _msgBox.ShowError("Error occured during \"Open Chamber\" command: Could not open chamber.");
                    return;
                }   
            } 

            // No timeout: the loop ends only when the status text is exactly "open". It checks
            // every 100 ms through Task.Delay, so the UI thread is free between checks.
            while (chamberStatus["Chamber"] != "open")
            {
                await AsyncSleepMilleseconds(100);
                chamberStatus = _docCommunicator.GetChamberStatus();
            }
        }

        /// <summary>
        /// Non-blocking pause used by the chamber loops, unlike the message-pumping busy wait in
        /// WaitNMilleseconds.
        /// </summary>
        private static async Task AsyncSleepMilleseconds(int millseceonds)
        {
            await Task.Delay(millseceonds);
        }

        public async void DoWizardPurgeChamber()
        {
            // Mirror of DoWizardOpenChamber targeting "closed". It sends CloseChamber unless the
            // chamber is already closed or closing, then polls every 100 ms until the status reads
            // closed.
            Dictionary<string, string> chamberStatus = _docCommunicator.GetChamberStatus();

            if (chamberStatus["Chamber"] == "closed")
            {
                return;
            }

            if (chamberStatus["Chamber"] != "closing")
            {
                bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.CloseChamber());
                if (!success)
                {
                    _msgBox.ShowError("Error occured during \"Purge Chamber\" command: Could not close chamber.");
                    return;
                }   
            } 

            while (chamberStatus["Chamber"] != "closed")
            {
                await AsyncSleepMilleseconds(100);
                chamberStatus = _docCommunicator.GetChamberStatus();
            }
        }

        public List<CellAndProbeTestResult> DoWizardRunCellAndProbeTest()
        {
            // Direct pass-through of the remote cell and probe test results.
            return _docCommunicator.RunCellAndProbeTest();
        }

        //newsampleandprop

        public SampleCellPropEditor SampleCellPropertyEditor
        {
            get; set;
        }

        public void HandleNewSampleCellPropertiesActivate(object obj)
        {
            //object comes as can be "" for a new one or the path for the edit
            string editSampCellPropPath = (string)obj;
            // The dialog is fetched before initialization, so a failed initialization discards it
            // without showing it. A null or empty obj selects defaults; anything else is treated
            // as the path to edit.
            INewSampleAndCellPropertiesDialog view = _dialogProvider.GetNewSampleAndCellPropertiesDialog();
            string message;
            try
            {
                if (string.IsNullOrEmpty(editSampCellPropPath))
                {
                    SampleCellPropertyEditor.InitializeFromDefault(view);
                }
                else
                {
                    SampleCellPropertyEditor.InitializeFromEdit(view, editSampCellPropPath);
                }
            }
            catch (Exception e)
            {
                message = "Unable to initialize Sample Cell Property Editor. \n" + 
                    "Error getting properties for sample cell path:" + editSampCellPropPath + "\n\n" +
                    "Exception: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            // DialogResult is nullable, so only an explicit true counts as confirmation. Closing
            // the window without a result leaves the tree and flag untouched.
            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                RaisePropertyChanged("MeasurementDataTreeList");
                RaisePropertyChanged("IsCurrentSampleCellPropSet");
            }
        }

        public void HandleSampleCellPropSave(object obj)
        {
            // Delegates to the editor created in Initialize, which holds the state set up by the
            // activate handler.
            SampleCellPropertyEditor.Save();
        }

        public RenameSampleCellPropertyEditor RenameSampleCellPropEditor
        {
            get; set;
        }

        public void HandleSampleCellPropRename(object obj)
        {
            // obj must be the current property path string. A failed initialization shows an error
            // and the dialog is never shown.
            string oldPath = (string)obj;

            IRenameSampleCellPropertyDialog view = _dialogProvider.GetRenameSampleCellPropertyDialog();
            string message;
            try
            {
                RenameSampleCellPropEditor.InitializeFromEdit(view, oldPath);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Rename Sample Cell Property Dialog. \n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                // After a confirmed rename, the tree and the current-property flag are both
                // raised, because the renamed entry may be the current one.
                RaisePropertyChanged("MeasurementDataTreeList");
                RaisePropertyChanged("IsCurrentSampleCellPropSet");
            }
        }

        public void HandleSampleCellPropRenameSave(object obj)
        {
            RenameSampleCellPropEditor.Save();
        }

        //calcnewcellconstant
        public CalcNewCellConstEditor CalcCellConstEditor
        {
            get; set;
        }

        public void HandleCalcNewCellConstantActivate(object obj)
        {
            // The path arrives as a string. Unlike most handlers, this one raises the tree names
            // after the dialog closes whatever its DialogResult, so a cancel still triggers a
            // reload.
            string measurementPath = (string)obj; //this gets it from the binded combo box

            ICalcNewCellConstantDialog view = _dialogProvider.GetCalcNewCellConstDialog();

            try
            {
                CalcCellConstEditor.Initialize(view, measurementPath);
            }
            catch (Exception e)
            {
                string message = "Unable to initialize Calculate New Cell Constant dialog. \n" +
                    "Error getting properties for path:" + measurementPath + "\n\n" +
                    "Exception: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }

            view.ShowDialog();
            RaisePropertyChanged("MeasurementDataTreeList");
            RaisePropertyChanged("CellCalibrationTreeList");
        }

        public void HandleCalcNewCellConstantValue(object obj)
        {
            // Delegates the calculation to the editor initialized for the chosen measurement path.
            CalcCellConstEditor.CalculateNewCellConstValue();
        }

        public ThermalExpansionViewEditor ThermalExpViewEditor 
        {
            get; set;
        }

        public void HandleThermalExpansionView(object obj)
        {
            // figure out whether we have a view path or some other path associated with the message
            string origViewPath;
            bool isEdit;
            string scanPath;
            bool isMeasScan;
            // SetInitViewParams chooses among three initializations: from a measurement scan (a
            // tree item or region container), editing an existing view path, or defaults for an
            // empty string. A non-string obj of another type throws here, before the try below.
            SetInitViewParams(out origViewPath, obj, out isEdit, out scanPath, out isMeasScan);

            IThermalExpansionViewDialog view = _dialogProvider.GetThermalExpansionViewDialog();
            string message;
            try
            {
                if (isMeasScan)
                {
                    // The measurement scan case takes priority. origViewPath stays empty in this
                    // case, so an error message here shows no view path.
                    ThermalExpViewEditor.InitializeFromMeasScan(view, scanPath); 
                }
                else if (isEdit)
                {
                    ThermalExpViewEditor.InitializeFromEdit(view, origViewPath);
                }
                else
                {
                    ThermalExpViewEditor.InitializeFromDefault(view);
                }
            }
            catch (Exception e)
            {
                message = "Unable to initialize Thermal Expansion View. \n" +
                    "Error getting properties for view path:" + origViewPath + "\n\n" +
                    "Exception: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();
            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                //a new view means a new path in the tree means we need to refresh the tree list VIEWS
                RaisePropertyChanged("ViewsTreeList");   //user could have changed anything - so assume its newer here
                //handle the case of renaming a running views list entry - ("Only renaming should happen to a running view!")
                if (isEdit) RenameViewForRunningViewsList(origViewPath, ThermalExpViewEditor.SavedViewPath);
                // Raised even when no rename happened, so running-view listeners refresh after any
                // confirmed edit. For an edit, RenameViewForRunningViewsList has already moved the
                // cached entry to the saved path.
                RaisePropertyChanged("RunningViewsListAndProperties");  
            }
        }

        /// <summary>
        /// Classifies obj. A ProjectTreeItem or MeasurementRegionContainer gives its Path as the
        /// scan path, with isMeasScan set. Anything else is cast to string: a non-empty string
        /// gives isEdit true, while null or "" selects defaults. Any other type throws
        /// InvalidCastException.
        /// </summary>
        private static void SetInitViewParams(out string viewPath, object obj, out bool isEdit, out string scanPath, out bool isMeasScan)
        {
            viewPath = "";
            isEdit = false;
            scanPath = "";
            isMeasScan = false;
            if (obj is ProjectTreeItem)
            {
                //is the measurement tree - which would have brought as a measurement scan
                isMeasScan = true;
                scanPath = (obj as ProjectTreeItem).Path;
            }
            else if (obj is MeasurementRegionContainer)
            {
                //if we get a measurement region container object (from the binding of the tree or elseware
                isMeasScan = true;
                scanPath = (obj as MeasurementRegionContainer).Path;
            }
            else //otherwise we know its a string object and hopefully it comes from a tree or elsewhere with a view file path
            {
                string origPath = (string)obj;
                viewPath = origPath;
                isEdit = !string.IsNullOrEmpty(viewPath);
            }
        }

        public void HandleThermExpApplyAndStream(object obj)
        {
            // obj must be a boxed bool; HandleMergeApplyAndStream instead expects the string
            // "true".
            bool stream = (bool)obj;
            ThermalExpViewEditor.ApplyAndStream(stream);
        }

        public void HandleThermExpSave(object obj)
        {
            // Delegates to the editor prepared by HandleThermalExpansionView.
            ThermalExpViewEditor.Save();
        }
        
        public MagnetostrictionViewEditor MagstrictionViewEditor
        {
            get; set;
        }

        public void HandleMagnetostrictionView(object obj)
        {
            //same as above - havent gotten around to standardizing them, but there is little difference between these
            // figure out whether we have a view path or some other path associated with the message
            string origViewPath;
            bool isEdit;
            string scanPath;
            bool isMeasScan;
            // Same flow as the thermal expansion view handler, using the magnetostriction dialog
            // and editor.
            SetInitViewParams(out origViewPath, obj, out isEdit, out scanPath, out isMeasScan);

            IMagnetoRestrictionViewDialog view = _dialogProvider.GetMagnetoRestrictionViewDialog();

            string message;
            try
            {
                if (isMeasScan)
                {
                    MagstrictionViewEditor.InitializeFromMeasScan(view, scanPath);
                }
                else if (isEdit)
                {
                    MagstrictionViewEditor.InitializeFromEdit(view, origViewPath);
                }
                else
                {
                    MagstrictionViewEditor.InitializeFromDefault(view);
                }
            }
            catch (Exception e)
            {
                message = "Unable to initialize Magnetostriction View. \n" +
                    "Error getting properties for view path:" + origViewPath + "\n\n" +
                    "Exception: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();
            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                //a new view means a new path in the tree means we need to refresh the tree list VIEWS
                RaisePropertyChanged("ViewsTreeList");   //user could have changed anything - so assume its newer here

                if (isEdit) RenameViewForRunningViewsList(origViewPath, MagstrictionViewEditor.SavedViewPath);
                // The cached entry for an edited view has already been moved or dropped by
                // RenameViewForRunningViewsList.
                RaisePropertyChanged("RunningViewsListAndProperties");  //user could have changed anything - so assume its newer here
            }
        }

        public void HandleMagnetostrictionApplyAndStream(object obj)
        {
            // obj must be a boxed bool, as with the thermal expansion handler.
            bool stream = (bool)obj;
            MagstrictionViewEditor.ApplyAndStream(stream);
        }

        public void HandleMagnetostrictionSave(object obj)
        {
            MagstrictionViewEditor.Save();
        }

        public RawDilationViewEditor RawDilViewEditor
        {
            get; set;
        }

        public void HandleRawDilationView(object obj)
        {
            //same as above - havent gotten around to standardizing them, but there is little difference between these
            // figure out whether we have a object from the measurement tree with a visible path or if
            //brought separately as a string path
            string origViewPath;
            bool isEdit;
            string scanPath;
            bool isMeasScan;
            // Same three-way initialization as the other view handlers, using the raw dilation
            // dialog and editor.
            SetInitViewParams(out origViewPath, obj, out isEdit, out scanPath, out isMeasScan);

            IRawDilationViewDialog view = _dialogProvider.GetRawDilationViewDialog();
            string message;

            try
            {
                if (isMeasScan)
                {
                    RawDilViewEditor.InitializeFromMeasScan(view, scanPath);
                }
                else if (isEdit)
                {
                    RawDilViewEditor.InitializeFromEdit(view, origViewPath);
                }
                else
                {
                    RawDilViewEditor.InitializeFromDefault(view); 
                }
            }
            catch (Exception e)
            {
                message = "Unable to initialize Raw Dilation View. \n" +
                    "Error getting properties for view path:" + origViewPath + "\n\n" +
                    "Exception: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();
            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                //a new view means a new path in the tree means we need to refresh the tree list VIEWS
                RaisePropertyChanged("ViewsTreeList");   //user could have changed anything - so assume its newer here

                if (isEdit) RenameViewForRunningViewsList(origViewPath, RawDilViewEditor.SavedViewPath);
                RaisePropertyChanged("RunningViewsListAndProperties");  //user could have changed anything - so assume its newer here
            }
        }

        public void HandleRawDilationApplyAndStream(object obj)
        {
            bool stream = (bool)obj;
            // obj must be a boxed bool; the raw dilation editor decides what streaming means.
            RawDilViewEditor.ApplyAndStream(stream);
        }

        public void HandleRawDilationSave(object obj)
        {
            RawDilViewEditor.Save();
        }
        
        public MergeViewEditor MergeViewsEditor
        {
            get; set;
        }

        public void HandleMergeView(object obj)
        {
            //object comes as can be "" for a new one or the path for the edit
            string viewPath = (string)obj;
            // Accepts only a string, not a tree item, so a merge view cannot start from a
            // measurement scan. A null or empty path opens defaults.
            bool isEdit = !string.IsNullOrEmpty(viewPath);
            IMergeViewDialog view = _dialogProvider.GetMergeViewDialog();

            string message;
            try
            {
                if (isEdit)
                {
                    MergeViewsEditor.InitializeFromEdit(view, viewPath);
                }
                else
                {
                    MergeViewsEditor.InitializeFromDefault(view);
                }
            }
            catch (Exception e)
            {
                message = "Unable to initialize Merge View. \n" +
                    "Error getting properties for view path:" + viewPath + "\n\n" +
                    "Exception: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }

            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                // Besides the views tree and the running list, a confirmed merge also raises
                // ProjectTreeList.
                RaisePropertyChanged("ProjectTreeList");    

                //a new view means a new path in the tree means we need to refresh the tree list VIEWS
                RaisePropertyChanged("ViewsTreeList");   //user could have changed anything - so assume its newer here
                //handle the case of renaming a running views list entry - ("Only renaming should happen to a running view!")
                if (isEdit) RenameViewForRunningViewsList(viewPath, MergeViewsEditor.SavedViewPath);
                RaisePropertyChanged("RunningViewsListAndProperties");  //user could have changed anything - so assume its newer here
            }
        }

        public void HandleMergeApplyAndStream(object obj)
        {
            var stream = (string)obj;
            // Compares with the exact lowercase string "true", so "True" or any other value means
            // no streaming.
            var stream2 = stream == "true";
            MergeViewsEditor.ApplyAndStream(stream2);
        }

        public void HandleMergeSave(object obj)
        {
            MergeViewsEditor.Save();
        }

        public RenameViewEditor RenameViewsEditor
        {
            get; set;
        }

        public void HandleRenameView(object obj)
        {
            // obj must be the view path string. After confirmation, the rename uses the editor's
            // OldPath and NewPath rather than this argument.
            string viewPath = (string)obj;
            IRenameViewDialog view = _dialogProvider.GetRenameViewDialog();
            string message;
            try
            {
                RenameViewsEditor.InitializeFromEdit(view, viewPath);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Rename View Dialog. \n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                //should be ok - since all we are doing is renaming in this dialog!
                //for changing what in the datfile the view points at you would have to launch the edit itself
                RaisePropertyChanged("ViewsTreeList");   //user could have changed anything - so assume its newer here
                RenameViewForRunningViewsList(RenameViewsEditor.OldPath, RenameViewsEditor.NewPath);
            }
        }

        private void RenameViewForRunningViewsList(string oldPath, string newPath)
        {
            // Does nothing when the paths match or when no cached entry has the old path.
            if (oldPath == newPath) return;
            //handle case of already there in the running views list
            BaseViewContainer viewContainer = RunningViewsListAndProperties.FirstOrDefault(i => i.Path == oldPath);

            // If the cached view is idle (empty RunStatus), it is replaced by properties fetched
            // for the new path. If its RunStatus is non-empty, it is dropped, and the next poll
            // re-adds it if it is still streaming.
            if (viewContainer != null)
            {
                if (String.IsNullOrEmpty(viewContainer.RunStatus))
                {
                    //the rename should have happened in the doc so get the properties
                    BaseViewContainer newContainer = _docCommunicator.GetViewProperties(newPath);
                    //and then update the run status since you wont know for that yet
                    newContainer.RunStatus = viewContainer.RunStatus;
                    // IndexOf looks up the same reference found above, so -1 appears only if the
                    // list changed in between.
                    int index = RunningViewsListAndProperties.IndexOf(viewContainer);
                    if (index != -1)
                    {
                        RunningViewsListAndProperties[index] = newContainer;
                        // The data file name depends on the view name, which a rename can change,
                        // so the existence flag is recomputed.
                        RunningViewsListAndProperties[index].DoesViewFileExist = CheckIfViewDatFileExists(RunningViewsListAndProperties[index].Path);
                    }
                }
                else
                {
                    //editing a view stops it from streaming, so drop it from the running views list
                    RunningViewsListAndProperties.Remove(viewContainer);
                }
                // Raised once for either branch; not raised when the old path was not cached.
                RaisePropertyChanged("RunningViewsListAndProperties");
            }
        }

        public void HandleRenameViewSave(object obj)
        {
            RenameViewsEditor.Save();
        }

        //this should be the same if its on the views graph or the tree and have the path passed in as a string
        //alternatively it should be the same object that would have been for opening the dedicated graph
        public void HandleOpenViewGraph(object obj)
        {
            string path = (string)obj;
            // obj must be the view path string. The graph opens only if the view's .dat file
            // exists; otherwise an info box is shown.
            string datFileInViewPath = GetViewDatFilePathFromViewPath(path);
            ViewFileInMultiVu(datFileInViewPath);
        }

        /// <summary>
        /// Each call costs one remote properties fetch plus one file check. The poll calls this for
        /// every cached running view on each cycle.
        /// </summary>
        public bool CheckIfViewDatFileExists(string viewPath)
        {
            string datFileInViewPath = GetViewDatFilePathFromViewPath(viewPath);
            var exists = File.Exists(datFileInViewPath);
            return exists;
        }

        /// <summary>
        /// The data file is &lt;CurrentProjectPath&gt;\&lt;ViewName&gt;.dat, whatever folder the
        /// view file itself is in. For example, project C:\P and view name Heat give C:\P\Heat.dat.
        /// </summary>
        private string GetViewDatFilePathFromViewPath(string viewPath)
        {
            BaseViewContainer viewProperties = _docCommunicator.GetViewProperties(viewPath);

            string fileName = CurrentProjectPath + "\\" + viewProperties.ViewName + ".dat";
            return fileName;
        }

        public void HandleGenerateView(object obj)
        {
            string path = (string)obj;
            // This fetch sits outside the try below, so its exceptions reach the caller.
            BaseViewContainer viewProperties = _docCommunicator.GetViewProperties(path);

            string stream = "n";
            string messageStr;
            try
            {
                // The view streams ("y") when StreamDataAfterThisPoint is non-empty, and runs once
                // ("n") otherwise.
                if (!string.IsNullOrEmpty(viewProperties.StreamDataAfterThisPoint))
                {
                    stream = "y";
                }
            }
            catch (Exception e)
            {
                messageStr = "Error trying to determine if view is streaming: " + e.Message +
                             ". Defaulting to non-streaming.";
                _msgBox.ShowError(messageStr);
                stream = "n";
            }

            // A failed start is shown as information, not as an error.
            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.RunView(path, stream));
            if (!success)
            {
                messageStr = "Unable to start view.";
                _msgBox.ShowInfo(messageStr);
            }
        }

        public void HandleDuplicateView(object obj)
        {
            //right now doing nothing with the return value because its not implemented yet
            string path = (string)obj;
            // Saves a copy with " (duplicate)" appended to the name by calling SetViewProperties
            // with a null first argument; the returned result is ignored. Heat becomes "Heat
            // (duplicate)", and duplicating that again gives "Heat (duplicate) (duplicate)".
            BaseViewContainer viewProperties = _docCommunicator.GetViewProperties(path);
            viewProperties.ViewName = viewProperties.ViewName + " (duplicate)";
            _docCommunicator.SetViewProperties(null, viewProperties);
            RaisePropertyChanged("ViewsTreeList");
        }

        public void HandleExportViewTo(object obj)
        {
            string path = (string)obj;
            BaseViewContainer viewProperties = _docCommunicator.GetViewProperties(path);
            // Source is <project>\<ViewName>.dat, built the same way as in
            // GetViewDatFilePathFromViewPath.
            string fromFile = CurrentProjectPath + "\\" + viewProperties.ViewName + ".dat";

            // Stays null unless the user confirms a folder, which makes the method return below.
            string toFile = null;

            if (!File.Exists(fromFile))
            {
                string errMsg = "Error: View data file " + fromFile + " does not exist.";
                _msgBox.ShowError(errMsg);
                return;
            }

            //display settable file dialog to set where to save it to
            using (FolderBrowserDialog sfd = new FolderBrowserDialog())
            {
                // MyComputer as the root lets any drive be chosen, and SelectedPath preselects the
                // projects folder.
                sfd.RootFolder = Environment.SpecialFolder.MyComputer;
                sfd.SelectedPath = BaseProjectDirectory;
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // The exported file keeps the view's file name inside the chosen folder.
                    // Because File.Copy runs with overwrite set to true, a file of the same name
                    // there is replaced.
                    toFile = sfd.SelectedPath + "\\" + viewProperties.ViewName + ".dat";
                }
            }

            if (String.IsNullOrEmpty(toFile)) return;

            try
            {
                //copy as a complete file with the overwrite set to true
                File.Copy(fromFile, toFile, true);
            }
            catch (Exception e)
            {
                string errMsg = "Error exporting view: " + e.Message + "\n\n Cannot export \"" + fromFile + "\" to \"" + toFile;
                _msgBox.ShowError(errMsg);
            }
        }

        // attempt to copy all of the files in the source folder into the target folder
        public void CopyDirectories(string sourceFolderPath, string targetFolderPath)
        {
            // Creates a folder named after the source inside the target and copies into it. For
            // example, source C:\A\Proj and target D:\Backup produce D:\Backup\Proj.
            DirectoryInfo sourceDirectory = new DirectoryInfo(sourceFolderPath);
            DirectoryInfo targetDirectory = new DirectoryInfo(targetFolderPath);

            CopyFilesRecursively(sourceDirectory, targetDirectory);
        }

        /// <summary>
        /// Depth-first: copies each level's files, then recurses into each subfolder inside the
        /// newly created folder. CreateSubdirectory succeeds when the folder already exists.
        /// FileInfo.CopyTo without overwrite throws IOException for an existing destination file,
        /// which ends the whole copy.
        /// </summary>
        public static DirectoryInfo CopyFilesRecursively(DirectoryInfo source, DirectoryInfo target)
        {
            DirectoryInfo result = target.CreateSubdirectory(source.Name);
            foreach (FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(System.IO.Path.Combine(result.FullName, fi.Name));
            }
            foreach (DirectoryInfo subDir in source.GetDirectories())
            {
                CopyFilesRecursively(subDir, result);
            }

            return result;
        }

        public RunThermalExpansionMeasurementEditor RunThermalExpMeasurementEditor
        {
            get; set;
        }

        public void HandleRunThermExpansionMeas(object obj)
        {
            // Stops with an info message when no sample/cell property is set, before the dialog is
            // fetched. On confirmation it raises the measurement tree and run status names.
            if (!IsCurrentSampleCellPropSet)
            {
                //need to return since we didnt setup sample cell props for this measurement
                _msgBox.ShowInfo(NO_SAMPCELLPROP_SET_ERRMSG);
                return;
            }

            IRunThermalExpansionMeasurementDialog view = _dialogProvider.GetThermalExpansionMeasurementDialog();
            string message;
            try
            {
                RunThermalExpMeasurementEditor.InitializeFromDefault(view);
            }
            catch (Exception e)
            {
                //show start command error
                message = "Unable to initialize Thermal Expansion Measurement.\n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                RaisePropertyChanged("MeasurementDataTreeList");   //measurement done then update
                RaisePropertyChanged("CurrentMeasurementRunStatus");
            }
        }

        public void HandleStartRunThermExpansionMeas(object obj)
        {
            // Starts the run with the editor state prepared by HandleRunThermExpansionMeas.
            RunThermalExpMeasurementEditor.Run();
        }

        public RunMagnetostrictionMeasurementEditor RunMagstrictionMeasurementEditor
        {
            get; set;
        }

        public void HandleMagnetostrictionMeas(object obj)
        {
            // Same guard and flow as the thermal expansion measurement handler, using the
            // magnetostriction dialog and editor.
            if (!IsCurrentSampleCellPropSet)
            {
                //need to return since we didnt setup sample cell props for this measurement
                _msgBox.ShowInfo(NO_SAMPCELLPROP_SET_ERRMSG);
                return;
            }

            IRunMagnetostrictionMeasurementDialog view = _dialogProvider.GetMagnetostrictionMeasurementDialog();
            string message;
            try
            {
                RunMagstrictionMeasurementEditor.InitializeFromDefault(view);
            }
            catch (Exception e)
            {
                //show start command error
                message = "Unable to initialize Magnetostriction Measurement. \n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                RaisePropertyChanged("MeasurementDataTreeList");   //measurement done then update
                RaisePropertyChanged("CurrentMeasurementRunStatus");
            }
        }

        public void HandleStartRunMagnetostrictionMeas(object obj)
        {
            RunMagstrictionMeasurementEditor.Run();
        }
        
        public RunContinuousMeasurementEditor RunContMeasurementEditor
        {
            get; set;
        }

        public void HandleContinuousMeas(object obj)
        {
            // Same guard and flow as the thermal expansion measurement handler, using the
            // continuous measurement dialog and editor.
            if (!IsCurrentSampleCellPropSet)
            {
                //need to return since we didnt setup sample cell props for this measurement
                _msgBox.ShowInfo(NO_SAMPCELLPROP_SET_ERRMSG);
                return;
            }

            IRunContinuousMeasurementDialog view = _dialogProvider.GetContinuousMeasurementDialog();
            string message;
            try
            {
                RunContMeasurementEditor.InitializeFromDefault(view);
            }
            catch (Exception e)
            {
                //show start command error
                message = "Unable to initialize Continuous Measurement. \n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                RaisePropertyChanged("MeasurementDataTreeList");   //measurement done then update
                RaisePropertyChanged("CurrentMeasurementRunStatus");
            }
        }

        public void HandleStartRunContinuousMeas(object obj)
        {
            RunContMeasurementEditor.Run();
        }

        public ThermalExpansionBaselineTableEditor ThermExpBaselineTableEditor
        {
            get; set;
        }

        public void HandleBaselineTableVsTemp(object obj)
        {
            // Defaults-only initialization. On confirmation only BaselineTableTreeList is raised,
            // and the poll picks up the table once the remote side lists it.
            IBaselineTableVsTempDialog view = _dialogProvider.GetBaselineTableVsTempDialog();
            string message;
            try
            {
                ThermExpBaselineTableEditor.InitializeFromDefault(view);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Thermal Expansion Baseline Dialog.\n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                RaisePropertyChanged("BaselineTableTreeList");
            }
        }

        public void HandleBaselineTableVsTempCreateTable(object obj)
        {
            // Delegates table creation to the editor; the generating list and the poll track what
            // follows.
            ThermExpBaselineTableEditor.CreateTable();
        }
        
        public MagnetostrictionBaselineTableEditor MagstrictionBaselineTableEditor
        {
            get; set;
        }

        public void HandleBaselineTableVsField(object obj)
        {
            // Same as the temperature baseline handler, but a confirmed dialog also raises
            // ProjectTreeList.
            IBaselineTableVsFieldDialog view = _dialogProvider.GetBaselineTableVsFieldDialog();
            string message;
            try
            {
                MagstrictionBaselineTableEditor.InitializeFromDefault(view);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Magnetostriction Baseline Dialog. \n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                RaisePropertyChanged("ProjectTreeList");   
                RaisePropertyChanged("BaselineTableTreeList");
            }
        }

        public void HandleBaselineTableVsFieldCreateTable(object obj)
        {
            MagstrictionBaselineTableEditor.CreateTable();
        }
        
        public EditBaselineTableEditor EditTheBaselineTableEditor
        {
            get; set;
        }

        public void HandleEditBaselineTable(object obj)
        {
            // obj must be the table path string.
            string path = (string)obj;
            IEditBaselineTableDialog view = _dialogProvider.GetEditBaselineTableDialog();
            string message;
            try
            {
                EditTheBaselineTableEditor.InitializeFromEdit(view, path);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Edit Baseline Dialog. \n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }

            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                // The whole cached list is replaced by a fresh fetch rather than edited in place,
                // so the poll's comparison starts from the updated set.
                BaselineTablesList = _docCommunicator.GetAllBaselineTables();
                RaisePropertyChanged("BaselineTableTreeList");
            }
        }

        public void HandleSaveEditBaselineTable(object obj)
        {
            EditTheBaselineTableEditor.Save();
        }

        public void HandleViewBaselineTableInMv(object obj)
        {
            string path = (string)obj;
            BaselineTableContainer blTable = _docCommunicator.GetBaselineTable(path);
            // For example, project C:\P and table Cu give C:\P\baselines\Cu.dat. A missing file
            // only produces an info message.
            string datFileInViewPath = CurrentProjectPath + "\\" + "baselines\\" + blTable.TableName + ".dat";
            ViewFileInMultiVu(datFileInViewPath);
        }

        public void HandleViewInterpolatedBaselineTableInMv(object obj)
        {
            //unlike previous WPF gui we do not have 2 states - table is table - theres no interpolation anymore to be part of the table
            //it is only interpolated for some measurement scan or view so its just a temp file - check to see if it does exist first
            //and if not export to the baseline file based on (temp)
            var path = (string)obj;
            var blTable = _docCommunicator.GetBaselineTable(path);
            // For example, project C:\P and table Cu give C:\P\baselines\temp\Cu_interpolated.dat.
            var interpFilePath = CurrentProjectPath + "\\" + "baselines\\" + "temp" + "\\" + blTable.TableName + "_interpolated.dat";
            // These default parameters remain for any table type other than the two cases below.
            // Each case picks its interpolation column and uses a 0.1 step.
            var interpParams = new BaselineInterpolationParamsContainer();

            //so this is a measurement scan view estimation - default params for a view depend on the type as below
            switch (blTable.BaselineTableType)
            {
                case BaselineTableType.ThermalExpansion:
                    interpParams = new BaselineInterpolationParamsContainer
                                       {
                                           InterpolationColumnName = "Sample Temperature (K)",
                                           InterpolationIncrement = 0.1
                                       };
                    break;
                case BaselineTableType.Magnetostriction:
                    interpParams = new BaselineInterpolationParamsContainer
                                       {
                                           InterpolationColumnName = "Field (Oe)",
                                           InterpolationIncrement = 0.1
                                       };
                    break;
            }

            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.SaveBaselineInterpolatedTableToMVFile(path, interpParams, interpFilePath));

            if (!success)
            {
                _msgBox.ShowInfo("Error creating interpolated baseline file.");
                return;
            }

            // True means timeout. If a file from an earlier request already exists at this path,
            // the wait ends at once and that file is displayed.
            bool timeOutErrDetected = WaitForFileToBeCreated(interpFilePath);
            if (timeOutErrDetected)
            {
                _msgBox.ShowError("Error: timeout while creating interpolated baseline file from:\n\n" +
                                blTable.TableName);
                return;
            }
            ViewFileInMultiVu(interpFilePath);
        }

        /// <summary>
        /// Polls every 100 ms. The counter grows by 100 on each pass and times out once it exceeds
        /// 30000, which is after 301 passes, about 30.1 s. Returns true on timeout and false once
        /// the file exists.
        /// </summary>
        private bool WaitForFileToBeCreated(string interpFilePath)
        {
            bool timeOutErrDetected = false;
            int waitCounter = 0;
            int checkInterval = 100;
            int waitMillseconds = 30000;
            while (!File.Exists(interpFilePath))
            {
                WaitNMilleseconds(checkInterval);
                waitCounter = waitCounter + checkInterval;
                if (waitCounter > waitMillseconds)
                {
                    timeOutErrDetected = true;
                    break;
                }
            }
            return timeOutErrDetected;
        }

        /// <summary>
        /// Busy loop that pumps the WinForms message queue with DoEvents until the deadline. Queued
        /// UI events, including other commands, can run during the wait.
        /// </summary>
        private void WaitNMilleseconds(int mSeconds)
        {
            DateTime now = DateTime.Now;
            // Uses wall-clock DateTime.Now; for example, mSeconds of 100 waits until now plus 100
            // ms.
            DateTime canRunTime = now.AddMilliseconds(mSeconds);
            //Wait for the delay time
            while (DateTime.Now < canRunTime)
            {
                //this is what makes it so it doesnt freeze up the gui
                System.Windows.Forms.Application.DoEvents();
            }
        }

        public void HandleCopyBaselineTableFromAnotherProject(object obj)
        {
            // Lets the user pick several .dat files, starting in the projects folder, and imports
            // each with ImportBaselineTable. A failure is reported for that file and the loop
            // moves on. BaselineTableTreeList is raised once per successful import.
            List<string> filePaths = new List<string>();
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                //select a bunch of files since copy to another project can be used to bring a bunch of
                //std ref tables up to date!  Its a bit awkward since there is no import button (because
                //people dont always want to use the std ref tables

                fileDialog.InitialDirectory = Path.GetFullPath(BaseProjectDirectory);
                fileDialog.Filter = "dat files (*.dat)|*.dat|All files (*.*)|*.*";
                fileDialog.FilterIndex = 1;
                fileDialog.RestoreDirectory = true;
                fileDialog.Multiselect = true;
                fileDialog.Title = "Select Baseline Table(s) to copy";

                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    string[] file = fileDialog.FileNames;
                    filePaths = file.ToList();
                }
            }

            // Empty when the dialog was cancelled.
            if (filePaths.Count == 0)
                return;

            foreach (string blTablePath in filePaths)
            {
                bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ImportBaselineTable(blTablePath));
                if (success)
                {
                    //will show both copied over and imported
                    RaisePropertyChanged("BaselineTableTreeList");
                }
                else
                {
                    string errMsg = "Unable to copy Baseline Table:\n\n" + blTablePath;
                    _msgBox.ShowError(errMsg);
                }
            }
        }

        // save as
        public void HandleSaveBaselineTableAs(object obj)
        {
            // Writes the table at path to a user-chosen file with SaveBaselineTableToMVFile. A
            // cancel leaves filename null, and the method returns without calling the remote side.
            string path = (string)obj;
            string filename = null;

            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                fileDialog.InitialDirectory = BaseProjectDirectory;       //preferably one of the standards directories
                fileDialog.Filter = "dat files (*.dat)|*.dat|All files (*.*)|*.*";
                fileDialog.FilterIndex = 1;
                fileDialog.RestoreDirectory = true;
                fileDialog.Title = "Save Baseline Table to";

                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    filename = fileDialog.FileName;
                }
            }

            if (string.IsNullOrEmpty(filename))
                return;

            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.SaveBaselineTableToMVFile(path, filename));

            if (!success)
            {
                string errMsg = "Unable to save Baseline Table.";
                _msgBox.ShowError(errMsg);
            }
        }

        public DefineNewRangeEditor DefineNewMeasRangeEditor
        {
            get; set;
        }

        public void HandleMeasDataDefineNewRange(object obj)
        {
            // Defaults-only initialization. A confirmed dialog raises only
            // MeasurementDataTreeList.
            IDefineNewRangeDialog view = _dialogProvider.GetDefineNewRangeDialog();
            string message;
            try
            {
                DefineNewMeasRangeEditor.InitializeFromDefault(view);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Define New Range Dialog. \n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }

            view.ShowDialog();
            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                RaisePropertyChanged("MeasurementDataTreeList");
            }
        }

        public void HandleDefineNewRange(object obj)
        {
            // Delegates to the editor prepared by HandleMeasDataDefineNewRange.
            DefineNewMeasRangeEditor.DefineNewRange();
        }

        public EditMeasScanPropertiesDialogEditor EditMeasScanPropertiesEditor
        {
            get; set;
        }

        public void HandleEditMeasScanProps(object obj)
        {
            // obj must be the measurement scan path string.
            string path = (string)obj;

            IEditMeasScanProperitesDialog view = _dialogProvider.GetEditMeasScanDialog();
            string message;
            try
            {
                EditMeasScanPropertiesEditor.InitializeFromEdit(view, path);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Edit Measurement Scan Dialog. \n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                RaisePropertyChanged("MeasurementDataTreeList");
            }
        }

        public void HandleSaveMeasScanProps(object obj)
        {
            EditMeasScanPropertiesEditor.SaveMeasScanProperties();
        }

        public EditCellCalibrationEditor EditCellCalEditor
        {
            get; set;
        }

        public void HandleEditCellCalibration(object obj)
        {
            // obj is the calibration or serial-number path string, as passed from
            // HandleProjectTreeDoubleClick.
            string path = (string)obj;
            IEditCellCalibrationDialog view = _dialogProvider.GetEditCellCalibrationDialog();
            string message;
            try
            {
                EditCellCalEditor.InitializeFromEdit(view, path);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Edit Cell Calibration Dialog. \n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                RaisePropertyChanged("CellCalibrationTreeList"); //since we set this to be the new one and saved it already
            }
        }

        public void HandleSaveEditCellCalibration(object obj)
        {
            EditCellCalEditor.SaveCellCalibration();
        }

        public void HandleRevertToArchivedCellCalibration(object obj)
        {
            // Loads the archived calibration at path and sends it back through SetCellCalibration.
            // The tree name is raised only on success.
            string path = (string)obj;
            CellCalibrationContainer cellCal = _docCommunicator.GetCellCalibration(path);
            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.SetCellCalibration(cellCal));
            if (!success)
            {
                _msgBox.ShowInfo("Unable to revert to archived cell calibration.");
                return;
            }
            RaisePropertyChanged("CellCalibrationTreeList");
        }

        public EditProbeCalibrationEditor EditProbeCalEditor
        {
            get; set;
        }

        public void HandleEditProbeCalibration(object obj)
        {
            // Probe counterpart of HandleEditCellCalibration; a confirmed dialog raises
            // ProbeCalibrationTreeList.
            string path = (string)obj;
            IEditProbeCalibrationDialog view = _dialogProvider.GetEditProbeCalibrationDialog();
            string message;
            try
            {
                EditProbeCalEditor.InitializeFromEdit(view, path);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Edit Probe Calibration Dialog. \n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return;
            }
            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                RaisePropertyChanged("ProbeCalibrationTreeList");
            }
        }

        public void HandleSaveEditProbeCalibration(object obj)
        {
            EditProbeCalEditor.SaveProbeCalibration();
        }

        public void HandleRevertToArchivedProbeCalibration(object obj)
        {
            // Probe counterpart of the cell revert: load by path, send back, and raise the tree
            // name only on success.
            string path = (string)obj;
            ProbeCalibrationContainer probeCal = _docCommunicator.GetProbeCalibration(path);
            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.SetProbeCalibration(probeCal));
            if (!success)
            {
                _msgBox.ShowInfo("Unable to revert to archived probe calibration.");
                return;
            }
            RaisePropertyChanged("ProbeCalibrationTreeList");
        }

        //standard reference tables - these will all be relative to the BaseDilSystemDirectory and Standards folder
        //for both View in MV and also Open Containing Folder
        public void HandleViewStdRefTableInMV(object obj)
        {
            // obj is a file name relative to <BaseDilSystemDirectory>\Standards; for example,
            // Ref1.dat becomes <system>\Dilatometer\Standards\Ref1.dat.
            string fileName = (string)obj;
            string filePath = BaseDilSystemDirectory + "\\Standards\\" + fileName;
            ViewFileInMultiVu(filePath);
        }

        public void HandleViewInterpolatedStdRefTableInMV(object obj)
        {
            //there is not interpolation yet
            string messageStr = "View interplated Std. Reference Table in MultiVu not yet implemented.";
            // Only shows an info message; obj is not used.
            _msgBox.ShowInfo(messageStr);
        }

        public void HandleOpenContainingFolderOfStdRefTable(object obj)
        {
            string fileName = (string)obj;
            string filePath = BaseDilSystemDirectory + "\\Standards\\" + fileName;
            // The folder is the parent of the built file path, so a name containing a subfolder
            // opens that subfolder. Errors from Process.Start are shown, not thrown.
            string standardsFolder = Directory.GetParent(filePath).FullName;
            try
            {
                System.Diagnostics.Process.Start(standardsFolder);
            }
            catch (Exception e)
            {
                string errStr = "Error opening up folder (" + standardsFolder + ": " + e.Message;
                _msgBox.ShowError(errStr);
            }
        }

        public void HandleProjectTreeDoubleClick(object obj)
        {
            // obj must be a ProjectTreeItem, or the cast throws. Sample/cell properties open for
            // editing; views open their graph; serial numbers open the calibration editor;
            // calibrations open only when current. Measurement scans, baseline tables and other
            // types do nothing.
            ProjectTreeItem item = (ProjectTreeItem)obj;
            switch (item.ItemType)
            {
                case ProjectTreeItem.ProjectTreeItemType.SampleCellProperty:
                    {
                        HandleNewSampleCellPropertiesActivate(item.Path);
                        break;
                    }
                case ProjectTreeItem.ProjectTreeItemType.View:
                    {
                        // A combined view opens its graph even while running. Other views open
                        // only when they are not running or streaming.
                        if (item.ItemSubType == ProjectTreeItem.ProjectTreeItemSubType.ViewCombined || 
                            item.ItemStatus != ProjectTreeItem.ProjectTreeItemStatus.RunningOrStreaming)
                        {
                            HandleOpenViewGraph(item.Path);
                        }
                        break;
                    }
                case ProjectTreeItem.ProjectTreeItemType.CellSerialNumber:
                    {
                        HandleEditCellCalibration(item.Path);
                        break;
                    }
                case ProjectTreeItem.ProjectTreeItemType.CellCalibration:
                    {
                        if (item.ItemStatus == ProjectTreeItem.ProjectTreeItemStatus.IsCurrent)
                        {
                            HandleEditCellCalibration(item.Path);
                        }
                        break;
                    }
                case ProjectTreeItem.ProjectTreeItemType.ProbeSerialNumber:
                    {
                        HandleEditProbeCalibration(item.Path);
                        break;
                    }
                case ProjectTreeItem.ProjectTreeItemType.ProbeCalibration:
                    {
                        if (item.ItemStatus == ProjectTreeItem.ProjectTreeItemStatus.IsCurrent)
                        {
                            HandleEditProbeCalibration(item.Path);
                        }
                        break;
                    }
                case ProjectTreeItem.ProjectTreeItemType.MeasurementScan:
                    break;
                case ProjectTreeItem.ProjectTreeItemType.BaselineTable:
                    break;
                default:
                    break;
            }
        }

        public BaseMeasScanContainer GetDefaultsForMeasScan(MeasurementType measType)
        {
            // Stays null for any MeasurementType other than the three handled below.
            BaseMeasScanContainer defaultParams = null;
            switch (measType)
            {
                case MeasurementType.ThermalExpansion:
                    //grab the defaults for this type
                    defaultParams = _docCommunicator.GetDefaultScanTParams();
                    break;

                case MeasurementType.Magnetostriction:
                    //grab the defaults for this type
                    defaultParams = _docCommunicator.GetDefaultScanHParams();
                    break;

                case MeasurementType.Continuous:
                    //grab the defaults for this type
                    defaultParams = _docCommunicator.GetDefaultContinuousScanParams();
                    break;
            }
            return defaultParams;
        }

        public SeqThermalExpansionMeasurementEditor SeqThermalExpMeasurementEditor
        {
            get; set;
        }

        /// <summary>
        /// Edits the parameters of a sequence command. Only on confirmation does it return true and
        /// replace tempScan with the editor's values. On an initialization failure or a cancel,
        /// tempScan is untouched and false is returned.
        /// </summary>
        public bool DoThermalExpansionSeqCommandEdit(ref TemperatureScanContainer tempScan) //ref to change it
        {
            bool changed = false;
            ISeqThermalExpansionMeasurementDialog view = _dialogProvider.GetSeqThermalExpansionMeasurentDialog();
            string message;
            try
            {
                //initialize the view model with the initial values
                SeqThermalExpMeasurementEditor.Initialize(view, tempScan);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Thermal Expansion Sequence Measurement.\n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return false;
            }

            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                //reads all of the view values into the variable
                tempScan = (TemperatureScanContainer)SeqThermalExpMeasurementEditor.GetTemperatureScanParameters();
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Starts a temperature scan directly, without a dialog. A failed start is written to the
        /// log through WriteToDOCErrorLog with the scan name, and false is returned.
        /// </summary>
        public bool RunThermExpansionMeas(TemperatureScanContainer tempScan)
        {
            //start command error
            bool noErrorDetected = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.StartScanT(tempScan));
            if (!noErrorDetected)
            {
                WriteToDOCErrorLog("Error starting Sequence Command - Thermal Expansion Measurement [Name: " + tempScan.Name + "].");
            }
            return noErrorDetected;
        }

        public void HandleSeqSaveThermalExpansionMeas(object obj)
        {
            // Delegates to the editor initialized in DoThermalExpansionSeqCommandEdit.
            SeqThermalExpMeasurementEditor.SaveSeqCommand();
        }

        public SeqMagnetostrictionMeasurementEditor SeqMagstrictionMeasurementEditor
        {
            get; set;
        }

        /// <summary>
        /// Same contract as the thermal expansion version: fieldScan is replaced and true returned
        /// only when the dialog is confirmed.
        /// </summary>
        public bool HandleMagnetostrictionSeqCommandEdit(ref FieldScanContainer fieldScan)
        {
            bool changed = false;
            ISeqMagnetostrictionMeasurementDialog view = _dialogProvider.GetSeqMagnetostrictionMeasurementDialog();
            string message;
            try
            {
                //initialize the view model with the initial values
                SeqMagstrictionMeasurementEditor.Initialize(view, fieldScan);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Magnetostriction Sequence Measurement.\n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return false;
            }

            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                //reads all of the view values into the variable
                fieldScan = (FieldScanContainer)SeqMagstrictionMeasurementEditor.GetFieldScanParameters();
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Starts a field scan directly. A failure is logged with the scan name and false is
        /// returned.
        /// </summary>
        public bool RunMagnetostrictionMeas(FieldScanContainer fieldScan)
        {
            //start command error
            bool noErrorDetected = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.StartScanH(fieldScan));
            if (!noErrorDetected)
            {
                WriteToDOCErrorLog("Error starting Sequence Command - Magnetostriction Measurement [Name: " + fieldScan.Name + "].");

            }
            return noErrorDetected;
        }

        public void HandleSeqSaveMagnetostrictionMeas(object obj)
        {
            SeqMagstrictionMeasurementEditor.SaveSeqCommand();
        }
        
        public SeqContinuousMeasurementEditor SeqContinuousMeasMeasurementEditor
        {
            get; set;
        }

        /// <summary>
        /// Same contract as the other sequence edits: contMeasScan is replaced and true returned
        /// only on confirmation.
        /// </summary>
        public bool HandleContinuousSeqCommandEdit(ref ContinuousMeasurementScanContainer contMeasScan)
        {
            bool changed = false;
            ISeqContinuousMeasurementDialog view = _dialogProvider.GetSeqContinuousMeasurementDialog();
            string message;
            try
            {
                //initialize the view model with the initial values
                SeqContinuousMeasMeasurementEditor.Initialize(view, contMeasScan);
            }
            catch (Exception e)
            {
                message = "Unable to initialize Continuous Measurement Sequence Measurement.\n\nException: " + e.Message;
                _msgBox.ShowError(message);
                return false;
            }

            view.ShowDialog();

            if (view.DialogResult != null && (bool)view.DialogResult)
            {
                //reads all of the view values into the variable
                contMeasScan = (ContinuousMeasurementScanContainer)SeqContinuousMeasMeasurementEditor.GetContinuousMeasScanParameters();
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Starts a continuous scan directly. A failure is logged with the scan name and false is
        /// returned.
        /// </summary>
        public bool RunContinuousMeas(ContinuousMeasurementScanContainer contMeasScan)
        {
            //start command error
            bool noErrorDetected = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.StartContinuousScan(contMeasScan));
            if (!noErrorDetected)
            {
                WriteToDOCErrorLog("Error starting Sequence Command - Continuous Measurement [Name: " + contMeasScan.Name + "].");
            }
            return noErrorDetected;
        }

        public void HandleSeqSaveContinuousMeas(object obj)
        {
            SeqContinuousMeasMeasurementEditor.SaveSeqCommand();
        }

        private void ViewFileInMultiVu(string datFile)
        {
            //check if the view file exists
            if (!File.Exists(datFile))
            {
                // A missing file gives an info message, not an error, and DisplayGraph is not
                // called.
                string fileDNEStr = "File does not exist: " + datFile;
                _msgBox.ShowInfo(fileDNEStr);
                return;
            }
            _multiVuPtr.DisplayGraph(datFile);
        }

        #endregion Handler Methods

        #region PropertyChanged

        //this gets set in the xaml view in the constructor - [Hook Property Changed Event] - the property changes they want to know about
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name when no argument is given, but every call in
        /// this class passes an explicit name.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName]string caller = "")
        {
            // With no subscribers the event is null, so the check skips raising it.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(caller));
        }

        #endregion

        #region Polling(Running Items) for Main View

        /// <summary>
        /// Four cases. Both null means no change. A new status appears: store it. The status
        /// disappears: store null. Both present: replace when the name, comment, capture status,
        /// region or measure-parameter name/comment differ, or when the status says waiting for
        /// time and the countdown changed. MeasureParams is dereferenced on both sides, so a null
        /// value there throws to the poll caller.
        /// </summary>
        private bool DoUpdateForCurrentRunningMeasurement()
        {
            bool updated = false;
            MeasurementStatusContainer updatedMeasurementStatus = _docCommunicator.GetMeasurementStatus();
            if (CurrentRunningMeasurement == null)
            {
                if (updatedMeasurementStatus == null)
                {
                    //both null - return,nothing happening
                    return updated;
                }
                else 
                {
                    //new one
                    CurrentRunningMeasurement = updatedMeasurementStatus;
                    // An update here also raises the CurrentRunningMeasurement notification
                    // through the setter.
                    updated = true;
                }
            }
            else
            {
                if (updatedMeasurementStatus == null) 
                {
                    //one finished
                    CurrentRunningMeasurement = updatedMeasurementStatus;
                    updated = true;
                }
                else
                {
                    //check if its the same name or not - if not then update
                    if (CurrentRunningMeasurement.Name != updatedMeasurementStatus.Name ||
                        CurrentRunningMeasurement.Comment != updatedMeasurementStatus.Comment ||
                        CurrentRunningMeasurement.CaptureStatus != updatedMeasurementStatus.CaptureStatus || 
                        CurrentRunningMeasurement.Region != updatedMeasurementStatus.Region ||
                        CurrentRunningMeasurement.MeasureParams.Name != updatedMeasurementStatus.MeasureParams.Name ||
                        CurrentRunningMeasurement.MeasureParams.Comment != updatedMeasurementStatus.MeasureParams.Comment)
                    {
                        // The whole status object is replaced, so listeners see every field of the
                        // new status at once.
                        CurrentRunningMeasurement = updatedMeasurementStatus;
                        updated = true;
                    }
                    else if (updatedMeasurementStatus.CaptureStatus.ToUpper().Contains("WAITING FOR TIME") &&
                             CurrentRunningMeasurement.Countdown != updatedMeasurementStatus.Countdown)
                    {
                        //in this case we want to update the shown countdown number for the user
                        CurrentRunningMeasurement = updatedMeasurementStatus;
                        updated = true;
                    }
                } 
            } 
            return updated;
        }

        /// <summary>
        /// Three branches. Empty cache with streaming views: build a new list. Non-empty cache with
        /// nothing streaming: keep the entries, clear their statuses and refresh their file flags.
        /// Both non-empty: append newly streaming views, then sync each entry's status and file
        /// flag. This method never removes entries, so stopped views stay listed with an empty
        /// status.
        /// </summary>
        private bool DoUpdateForRunningViews()
        {
            bool updated = false;
            ObservableCollection<ViewStatus> streamingViews = _docCommunicator.GetRunningViews();

            if (RunningViewsListAndProperties.Count == 0)
            {
                // When the cache is empty and nothing is streaming, nothing changes and false is
                // returned.
                if (streamingViews != null && streamingViews.Count > 0)
                {
                    //build a fresh collection so the object status is not shared between the close ups
                    //and the main graph - item by item instead of one property value for all references
                    ObservableCollection<BaseViewContainer> updatedRunningViewsListAndProperties =
                        new ObservableCollection<BaseViewContainer>();
                    // The list is built fresh so that each entry is a separate object with its own
                    // status.
                    foreach (ViewStatus newRunningViewStatus in streamingViews)
                    {
                        try
                        {
                            BaseViewContainer updatedView = _docCommunicator.GetViewProperties(newRunningViewStatus.ViewPath);
                            updatedView.RunStatus = newRunningViewStatus.Status;
                            updatedView.DoesViewFileExist = CheckIfViewDatFileExists(newRunningViewStatus.ViewPath);
                            updatedRunningViewsListAndProperties.Add(updatedView);
                        }
                        catch (Exception e)
                        {
                            _msgBox.ShowError("Error getting properties for view path:" + newRunningViewStatus.ViewPath + "\n\nException: " + e.Message);
                        }
                    }
                    // updated is true even if every properties fetch failed and the new list is
                    // empty.
                    RunningViewsListAndProperties = updatedRunningViewsListAndProperties;
                    updated = true;
                }
            } 
            else
            {
                if (streamingViews == null || streamingViews.Count == 0)
                {
                    // Each pass calls CheckIfViewDatFileExists, which means one remote properties
                    // fetch per cached view.
                    for (int i = 0; i < RunningViewsListAndProperties.Count; i++)
                    {
                        bool doesViewFileExist = CheckIfViewDatFileExists(RunningViewsListAndProperties[i].Path);
                        if (RunningViewsListAndProperties[i].DoesViewFileExist != doesViewFileExist)
                        {
                            RunningViewsListAndProperties[i].DoesViewFileExist = doesViewFileExist;
                            updated = true;
                        }
                        if (RunningViewsListAndProperties[i].RunStatus != "")
                        {
                            RunningViewsListAndProperties[i].RunStatus = "";
                            updated = true;
                        }
                    }
                }
                else 
                {
                    //add any streaming views that are not yet in the running views list
                    foreach (ViewStatus viewStatus in streamingViews)
                    {
                        // Matches by path. A view whose properties fail to load stays absent, so
                        // the next poll retries it and may show the error again.
                        bool any = RunningViewsListAndProperties.Any(view => view.Path == viewStatus.ViewPath);
                        if (!any) //this one is new
                        {
                            try
                            {
                                BaseViewContainer updatedView = _docCommunicator.GetViewProperties(viewStatus.ViewPath);
                                updatedView.RunStatus = viewStatus.Status;
                                updatedView.DoesViewFileExist = CheckIfViewDatFileExists(viewStatus.ViewPath);
                                RunningViewsListAndProperties.Add(updatedView);
                            }
                            catch (Exception e)
                            {
                                _msgBox.ShowError("Error getting properties for view path:" + viewStatus.ViewPath + "\n\nException: " + e.Message);
                            }
                        }
                    }

                    //make sure the statuses are in sync with the streaming list
                    for (int i = 0; i < RunningViewsListAndProperties.Count; i++)
                    {
                        var doesViewFileExist = CheckIfViewDatFileExists(RunningViewsListAndProperties[i].Path);
                        if (RunningViewsListAndProperties[i].DoesViewFileExist != doesViewFileExist)
                        {
                            RunningViewsListAndProperties[i].DoesViewFileExist = doesViewFileExist;
                            updated = true;
                        }

                        bool viewFound = false;
                        foreach (ViewStatus curStreaming in streamingViews)
                        {
                            if (RunningViewsListAndProperties[i].Path == curStreaming.ViewPath)
                            {
                                viewFound = true;
                                // The first matching streaming entry decides. An unchanged status
                                // breaks out without marking an update.
                                if (RunningViewsListAndProperties[i].RunStatus == curStreaming.Status) break;
                                RunningViewsListAndProperties[i].RunStatus = curStreaming.Status;
                                updated = true;
                                break;
                            }
                        }
                        // Entries no longer streaming keep their place but get an empty status.
                        // updated is set only when the status actually changes.
                        if (!viewFound && RunningViewsListAndProperties[i].RunStatus != "")
                        {
                            //its not in streaming list - this is likely the end of a scan for the measurement scan view or just opening a view
                            //so just set it to done
                            RunningViewsListAndProperties[i].RunStatus = "";
                            updated = true;
                        }
                    }
                }
            }
            return updated;
        }

        /// <summary>
        /// First diffs the generating-table names: removedOld holds names no longer generating, and
        /// addedNew holds newly generating ones. Then it appends any listed table path missing from
        /// the cache and removes that table's name from the generating list. Finally, names that
        /// stopped generating without a cached table of that name are reported as failed creations.
        /// </summary>
        private bool DoUpdateForBaselineTables()
        {
            bool updated = false;
            //baseline table list - not sure if multiple calls will mean multiple new tables
            var currentGeneratingBaselineTablesList = _docCommunicator.GetListOfGeneratingBaselineTables();
            // Except compares strings and drops duplicates. For example, old {A, B} and new {B, C}
            // give removedOld {A} and addedNew {C}.
            var removedOld = GeneratingBaselineTablesList.Except(currentGeneratingBaselineTablesList).ToList();
            var addedNew = currentGeneratingBaselineTablesList.Except(GeneratingBaselineTablesList).ToList();
            if (removedOld.Any() || addedNew.Any())
            {
                // The snapshot becomes the fetched collection object itself, so the in-place
                // removals below change that collection.
                GeneratingBaselineTablesList = currentGeneratingBaselineTablesList;
                updated = true;
            }

            var returnedBaselineTablesList = _docCommunicator.GetListOfBaselineTables();
            foreach (string path in returnedBaselineTablesList)
            {
                // Cached tables are matched by Path, while the generating list holds table names,
                // so the two are linked only through TableName.
                bool any = BaselineTablesList.Any(baselineTable => baselineTable.Path == path);
                if (!any)
                {
                    //this one is new (baseline tables are not removed from the collection unlike in the collection above
                    BaselineTableContainer newTable = _docCommunicator.GetBaselineTable(path);
                    BaselineTablesList.Add(newTable);

                    // since the newly finished tables are added to the VS table this is done to remove from the
                    // list of  generating ones.
                    string loadedTable = GeneratingBaselineTablesList.SingleOrDefault(s => s == newTable.TableName);
                    // SingleOrDefault above throws InvalidOperationException if the name appears
                    // more than once. A null result means the table was never listed as
                    // generating.
                    if (loadedTable != null)
                    {
                        GeneratingBaselineTablesList.Remove(loadedTable);
                    }
                    updated = true;
                }
            }
            // A name counts as failed only if no cached table has that TableName. For example,
            // removedOld {A, B} with a cached table named A reports only B. Because this uses
            // removedOld, each failure is reported once, on the poll where it disappears.
            var listOfTablesWithErrors =
                   removedOld.Where(
                       tableName => !BaselineTablesList.ToList().Exists(x => x.TableName == tableName)).ToList();
           
            // Failures go to a message box only. The generating list has already dropped these
            // names, and the return value reflects only the changes above.
            if (listOfTablesWithErrors.Count > 0)
            {
                string errMsg = "The following baseline tables had errors during creation: \n\n" + string.Join("\n", listOfTablesWithErrors);
                //show the error
                _msgBox.ShowError(errMsg);
            }
            return updated;
        }

        #endregion

    }
}
