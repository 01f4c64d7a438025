/*
 * Acts as the WPF view model for the main window: it binds every menu and tree command directly to
 * a handler on the injected model, forwards the model's status and editor properties to XAML
 * bindings, and rebuilds two trees of ProjectTreeItem nodes, one for project data and one for
 * calibrations, whenever the model reports a change. Model PropertyChanged events pass through
 * HandleModelChangeEvent, which picks the subtree to rebuild and then re-raises the same property
 * name on this view model so bindings of that name refresh. Each rebuild creates a fresh header
 * node, fills it from the model's lists, copies expansion and selection state from the node it
 * replaces, and assigns it through a setter that repopulates the top-level collection. Two
 * dispatcher timers, started in the constructor and controlled by ShutdownTimers and
 * RestartTimers, poll the model for document and status updates.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DilGui.Model;
using DilGui.Model.DialogEditors;
using DilGui.Model.DataContainers;
using DilGui.ViewModel;
using System.Globalization;


namespace DilGui
{
    /// <summary>
    /// RaisePropertyChanged comes from ViewModelBase and is called here with property names as
    /// string literals, so a renamed property needs its literal updated too or its bindings stop
    /// refreshing.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// The single source of data and command handlers: every command and most properties
        /// delegate to it, and its PropertyChanged event drives all tree rebuilds.
        /// </summary>
        private readonly IMainModel _model;
        /// <summary>
        /// Format for the status-bar getters. A new NumberFormatInfo is culture-independent, so the
        /// decimal separator is a period; only the group separator is changed to a space, so
        /// 12345.678 formatted as n2 gives "12 345.68".
        /// </summary>
        private readonly NumberFormatInfo _statFormat;
        /// <summary>
        /// Shows each error caught while building the trees, so one bad item is reported and
        /// skipped without aborting the rest of a rebuild.
        /// </summary>
        private readonly IMsgBox  _msgBox;
        /// <summary>
        /// Fires every 2 seconds and asks the model to poll the document for main dialog changes.
        /// </summary>
        private readonly DispatcherTimer _mainDialogUpdateTimer;
        /// <summary>
        /// Fires every second and asks the model to refresh its status values.
        /// </summary>
        private readonly DispatcherTimer _statusDispTimer;

        #endregion


        /// <summary>
        /// Commands
        /// </summary>

        #region Commands 

        public RelayCommand WizardActivateCommand { get; private set; }
        // Status
        public RelayCommand StopViewCommand { get; private set; }
        // Experiment button commands
        public RelayCommand OpenViewGraphCommand { get; set; }
        // File menu commands
        public RelayCommand NewProjectCommand { get; private set; }
        /// <summary>
        /// The file menu commands below are each bound in InitializeCommands to the model handler
        /// with the matching name.
        /// </summary>
        public RelayCommand OpenProjectCommand { get; private set; }
        /// <summary>
        /// Executed by the MenuItems that RecentProjects builds; each item passes its own
        /// recent-project entry as the command parameter.
        /// </summary>
        public RelayCommand OpenRecentProjectCommand { get; private set; }
        public RelayCommand CloseProjectCommand { get; private set; }
        public RelayCommand AbortMeasCommand { get; private set; }
        // Measurements menu item commands
        public RelayCommand MeasureThermalExpansionCommand { get; private set; }
        /// <summary>
        /// The Measure... commands and their Start... counterparts are separate commands bound to
        /// separate model handlers, for example HandleRunThermExpansionMeas and
        /// HandleStartRunThermExpansionMeas.
        /// </summary>
        public RelayCommand StartMeasureThermalExpansionCommand { get; private set; }
        public RelayCommand MeasureMagnetostrictionCommand { get; private set; }
        public RelayCommand StartMeasureMagnetostrictionCommand { get; private set; }
        public RelayCommand ContinuousMeasCommand { get; private set; }
        public RelayCommand StartMeasureContinuousMeasCommand { get; private set; }
        // Calibration menu item commands
        public RelayCommand SampleCellPropertiesCommand { get; private set; }
        public RelayCommand SampleCellPropSaveCommand { get; private set; }
        public RelayCommand SampCellPropRenameCommand { get; private set; }
        public RelayCommand SampCellPropRenameSaveCommand { get; private set; }
        public RelayCommand CalculateNewCellConstantCommand { get; private set; }
        public RelayCommand CalculateNewCellConstantValueCommand { get; private set; }
        // View menu item commands
        // thermal expansion
        public RelayCommand ThermalExpansionViewCommand { get; private set; }
        /// <summary>
        /// Each ApplyAndStream command hands the view's command parameter to the model handler,
        /// while the matching Apply command calls the same handler with false and ignores its
        /// parameter.
        /// </summary>
        public RelayCommand ThermExpApplyAndStreamCommand { get; private set; }
        public RelayCommand ThermExpApplyCommand { get; private set; }
        public RelayCommand ThermExpSaveCommand { get; private set; }
        // magnetostriction
        public RelayCommand MagnetostrictionViewCommand { get; private set; }
        public RelayCommand MagnetostrictionApplyAndStreamCommand { get; private set; }
        public RelayCommand MagnetostrictionApplyCommand { get; private set; }
        public RelayCommand MagnetostrictionSaveCommand { get; private set; }
        // raw dilation
        public RelayCommand RawDilationViewCommand { get; private set; }
        public RelayCommand RawDilationApplyAndStreamCommand { get; private set; }
        public RelayCommand RawDilationApplyCommand { get; private set; }
        public RelayCommand RawDilationSaveCommand { get; private set; }
        // Merge
        public RelayCommand MergeViewCommand { get; private set; }
        public RelayCommand MergeApplyAndStreamCommand { get; private set; }
        public RelayCommand MergeSaveCommand { get; private set; }
        // Rename
        public RelayCommand RenameViewCommand { get; set; }
        public RelayCommand RenameViewSaveCommand { get; set; }
        // Generate
        public RelayCommand GenerateViewCommand { get; set; }
        public RelayCommand DuplicateViewCommand { get; set; }
        public RelayCommand ExportViewToCommand { get; set; }

        //project view treeview measurement data commands
       //BaselineTable
        public RelayCommand BaselineTableVsTempCommand { get; set; }
        public RelayCommand BaselineTableVsTempCreateTableCommand { get; set; }
        public RelayCommand BaselineTableVsFieldCommand { get; set; }
        public RelayCommand BaselineTableVsFieldCreateTableCommand { get; set; }
        public RelayCommand EditBaselineTableCommand { get; set; }
        public RelayCommand SaveEditBaselineTableCommand { get; set; }
        public RelayCommand CopyBaselineTableFromAnotherProjectCommand { get; set; }
        public RelayCommand ViewBaselineTableInMvCommand { get; set; }
        public RelayCommand ViewInterpolatedBaselineTableInMvCommand { get; set; }
        public RelayCommand SaveBaselineTableAsCommand { get; set; }
        //  measurement treelist processor
        public RelayCommand MeasDataDefineNewRangeCommand { get; set; }
        public RelayCommand DefineNewRangeCommand { get; set; }
        public RelayCommand EditMeasScanPropsCommand { get; set; }
        public RelayCommand SaveMeasPropertiesCommand { get; set; }
        public RelayCommand EditCellCalibrationCommand { get; set; }
        public RelayCommand SaveEditCellCalibrationCommand { get; set; }
        public RelayCommand RevertToArchivedCellCalibrationCommand { get; set; }
        public RelayCommand EditProbeCalibrationCommand { get; set; }
        public RelayCommand SaveEditProbeCalibrationCommand { get; set; }
        public RelayCommand RevertToArchivedProbeCalibrationCommand { get; set; }
        public RelayCommand ViewStdRefTableInMultiVuCommand { get; set; }
        public RelayCommand ViewInterpolatedStdRefTableInMultiVuCommand { get; set; }
        public RelayCommand OpenContainingFolderOfStdRefTableCommand { get; set; }
        public RelayCommand ProjectTreeItemDoubleClickCommand { get; set; }

        /// <summary>
        /// These three commands are bound to the model's HandleSeqSave... handlers, one per
        /// measurement kind.
        /// </summary>
        public RelayCommand SeqSaveThermalExpansionCommand { get; set; } // sequence only
        public RelayCommand SeqSaveMagnetoStrictionCommand { get; set; } // sequence only
        public RelayCommand SeqSaveContinuousCommand { get; set; } // sequence only

        #endregion Commands


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model"></param>
        /// <param name="msgBox"></param>
        public MainViewModel(IMainModel model, IMsgBox msgBox)
        {
            // _model must be assigned before InitializeCommands, because each command is built
            // from a method group on _model and creating such a delegate on a null instance
            // throws.
            _model = model;
            _msgBox = msgBox;
            // Only the group separator is customised; all other formatting settings keep the
            // culture-independent defaults of a new NumberFormatInfo.
            _statFormat = new NumberFormatInfo();
            _statFormat.NumberGroupSeparator = " ";
   
            // Commands are created before anything else, so they exist before the first change
            // event from the model can arrive.
            this.InitializeCommands();
            // The two top-level collections are created once here; later updates clear and refill
            // these same instances instead of replacing them.
            this.ProjectTreeList = new ObservableCollection<ProjectTreeItem>();
            this.CalibrationTreeList = new ObservableCollection<ProjectTreeItem>();

            // Assigning the three calibration headers through their setters rebuilds the
            // calibration tree each time, so CalibrationTreeList must already exist.
            // CellProbeCalibrationsList comes first because the cell and probe setters clear and
            // refill its Children.
            CellProbeCalibrationsList = new CalibrationsHeaderViewModel();
            // At this point StdRefDataTableList is still null, so CalibrationTreeList holds a null
            // second entry until UpdateStdRefDataTableList runs; the later checks on
            // CalibrationTreeList[1] allow for this.
            CellCalibrationList = new CellHeaderViewModel();
            ProbeCalibrationList = new ProbeHeaderViewModel();


            // listen for model changes
            _model.PropertyChanged += HandleModelChangeEvent;

            // make a periodc poll to the document to determine if anything has changed that needs doc
            // dialog to be updated
            _mainDialogUpdateTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            // A DispatcherTimer raises Tick on the dispatcher of the thread that creates this view
            // model, so the polling runs on that thread between user input events rather than in
            // parallel with them.
            _mainDialogUpdateTimer.Tick += UpdateMainDlgFromDoc;
            // Both timers start at construction, before any project is open, so the model's poll
            // and status methods are called even while no project is set.
            _mainDialogUpdateTimer.Start();

            // The status poll runs twice as often as the document poll.
            _statusDispTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _statusDispTimer.Tick += this.UpdateStatusDisplay;
            _statusDispTimer.Start();
        }

        /// <summary>
        /// Stops both polls without detaching their handlers, so RestartTimers can resume them
        /// later.
        /// </summary>
        public void ShutdownTimers()
        {
            _mainDialogUpdateTimer.Stop();
            _statusDispTimer.Stop();
        }

        /// <summary>
        /// Resumes both polls with their original intervals; after a stop, the first ticks come one
        /// interval after this call.
        /// </summary>
        public void RestartTimers()
        {
            _mainDialogUpdateTimer.Start();
            _statusDispTimer.Start();
        }


        /// <summary>
        /// Binds each RelayCommand to a model handler, so whatever parameter XAML supplies goes
        /// straight to the model. Every command uses AlwaysEnableThisCommand, so CanExecute never
        /// disables any of them and any gating has to happen inside the model handlers.
        /// </summary>
        private void InitializeCommands()
        {
            // Wizards 
            WizardActivateCommand = new RelayCommand(_model.HandleWizardActivate, this.AlwaysEnableThisCommand);
            SampleCellPropertiesCommand = new RelayCommand(_model.HandleNewSampleCellPropertiesActivate, this.AlwaysEnableThisCommand);
            SampleCellPropSaveCommand = new RelayCommand(_model.HandleSampleCellPropSave, this.AlwaysEnableThisCommand);
            SampCellPropRenameCommand = new RelayCommand(_model.HandleSampleCellPropRename, this.AlwaysEnableThisCommand);
            SampCellPropRenameSaveCommand = new RelayCommand(_model.HandleSampleCellPropRenameSave, this.AlwaysEnableThisCommand);
            CalculateNewCellConstantCommand = new RelayCommand(_model.HandleCalcNewCellConstantActivate, this.AlwaysEnableThisCommand);
            CalculateNewCellConstantValueCommand = new RelayCommand(_model.HandleCalcNewCellConstantValue, this.AlwaysEnableThisCommand);

            // Abort is always enabled as well, whether or not a measurement is running.
            AbortMeasCommand = new RelayCommand(_model.HandleAbortMeas, this.AlwaysEnableThisCommand);         
            // Measurements menu
            MeasureThermalExpansionCommand = new RelayCommand(_model.HandleRunThermExpansionMeas, AlwaysEnableThisCommand);
            StartMeasureThermalExpansionCommand = new RelayCommand(_model.HandleStartRunThermExpansionMeas, AlwaysEnableThisCommand);
            MeasureMagnetostrictionCommand = new RelayCommand(_model.HandleMagnetostrictionMeas, AlwaysEnableThisCommand);
            StartMeasureMagnetostrictionCommand = new RelayCommand(_model.HandleStartRunMagnetostrictionMeas, AlwaysEnableThisCommand);
            ContinuousMeasCommand = new RelayCommand(_model.HandleContinuousMeas, AlwaysEnableThisCommand);
            StartMeasureContinuousMeasCommand = new RelayCommand(_model.HandleStartRunContinuousMeas, AlwaysEnableThisCommand);
            // View Menu

            // Thermal expansion
            ThermalExpansionViewCommand = new RelayCommand(_model.HandleThermalExpansionView, this.AlwaysEnableThisCommand);
            ThermExpApplyAndStreamCommand = new RelayCommand(_model.HandleThermExpApplyAndStream, this.AlwaysEnableThisCommand);
            // The lambda discards the command parameter o and passes false, so this command and
            // ThermExpApplyAndStreamCommand share one handler but differ only in that argument.
            ThermExpApplyCommand = new RelayCommand(o => _model.HandleThermExpApplyAndStream(false), this.AlwaysEnableThisCommand);
            ThermExpSaveCommand = new RelayCommand(_model.HandleThermExpSave, this.AlwaysEnableThisCommand);
            // Magnetostriction
            MagnetostrictionViewCommand = new RelayCommand(_model.HandleMagnetostrictionView, AlwaysEnableThisCommand);
            MagnetostrictionApplyAndStreamCommand = new RelayCommand(_model.HandleMagnetostrictionApplyAndStream, AlwaysEnableThisCommand);
            // Same pattern as the thermal expansion apply command: the shared handler is called
            // with false.
            MagnetostrictionApplyCommand = new RelayCommand(o => _model.HandleMagnetostrictionApplyAndStream(false), AlwaysEnableThisCommand);
            MagnetostrictionSaveCommand = new RelayCommand(_model.HandleMagnetostrictionSave, AlwaysEnableThisCommand);
            // Raw dilation
            RawDilationViewCommand = new RelayCommand(_model.HandleRawDilationView, AlwaysEnableThisCommand);
            RawDilationApplyAndStreamCommand = new RelayCommand(_model.HandleRawDilationApplyAndStream, AlwaysEnableThisCommand);
            // Same pattern again for raw dilation: the apply-and-stream handler is called with
            // false.
            RawDilationApplyCommand = new RelayCommand(o => _model.HandleRawDilationApplyAndStream(false), AlwaysEnableThisCommand);
            RawDilationSaveCommand = new RelayCommand(_model.HandleRawDilationSave, AlwaysEnableThisCommand);
            // Merge
            MergeViewCommand = new RelayCommand(_model.HandleMergeView, this.AlwaysEnableThisCommand);
            // Merge has no apply-only variant; only the parameter-passing handler and save are
            // bound.
            MergeApplyAndStreamCommand = new RelayCommand(_model.HandleMergeApplyAndStream, this.AlwaysEnableThisCommand);
            MergeSaveCommand = new RelayCommand(_model.HandleMergeSave, this.AlwaysEnableThisCommand);
            // Rename
            RenameViewCommand = new RelayCommand(_model.HandleRenameView, this.AlwaysEnableThisCommand);
            RenameViewSaveCommand = new RelayCommand(_model.HandleRenameViewSave, this.AlwaysEnableThisCommand);
            // Stop
            StopViewCommand = new RelayCommand(_model.HandleStopView, this.AlwaysEnableThisCommand);
            // Open
            OpenViewGraphCommand = new RelayCommand(_model.HandleOpenViewGraph, this.AlwaysEnableThisCommand);
            // Generate
            GenerateViewCommand = new RelayCommand(_model.HandleGenerateView, this.AlwaysEnableThisCommand);
            DuplicateViewCommand = new RelayCommand(_model.HandleDuplicateView, this.AlwaysEnableThisCommand);
            ExportViewToCommand = new RelayCommand(_model.HandleExportViewTo, this.AlwaysEnableThisCommand);
            
            // File menu
            NewProjectCommand = new RelayCommand(_model.HandleNewProject, this.AlwaysEnableThisCommand);
            OpenProjectCommand = new RelayCommand(_model.HandleOpenProject, this.AlwaysEnableThisCommand);
            OpenRecentProjectCommand = new RelayCommand(_model.HandleOpenRecentProject, this.AlwaysEnableThisCommand);
            CloseProjectCommand = new RelayCommand(_model.HandleCloseProject, this.AlwaysEnableThisCommand);

            //BaselineTable
            BaselineTableVsTempCommand = new RelayCommand(_model.HandleBaselineTableVsTemp, this.AlwaysEnableThisCommand);
            BaselineTableVsTempCreateTableCommand = new RelayCommand(_model.HandleBaselineTableVsTempCreateTable, this.AlwaysEnableThisCommand);
            BaselineTableVsFieldCommand = new RelayCommand(_model.HandleBaselineTableVsField, this.AlwaysEnableThisCommand);
            BaselineTableVsFieldCreateTableCommand = new RelayCommand(_model.HandleBaselineTableVsFieldCreateTable, this.AlwaysEnableThisCommand);
            EditBaselineTableCommand = new RelayCommand(_model.HandleEditBaselineTable, this.AlwaysEnableThisCommand);
            SaveEditBaselineTableCommand = new RelayCommand(_model.HandleSaveEditBaselineTable, this.AlwaysEnableThisCommand);
            CopyBaselineTableFromAnotherProjectCommand = new RelayCommand(_model.HandleCopyBaselineTableFromAnotherProject, this.AlwaysEnableThisCommand);
            ViewBaselineTableInMvCommand = new RelayCommand(_model.HandleViewBaselineTableInMv, this.AlwaysEnableThisCommand);
            ViewInterpolatedBaselineTableInMvCommand = new RelayCommand(_model.HandleViewInterpolatedBaselineTableInMv, this.AlwaysEnableThisCommand);
            SaveBaselineTableAsCommand = new RelayCommand(_model.HandleSaveBaselineTableAs, this.AlwaysEnableThisCommand);

            //Meas Data
            MeasDataDefineNewRangeCommand = new RelayCommand(_model.HandleMeasDataDefineNewRange, this.AlwaysEnableThisCommand);
            DefineNewRangeCommand = new RelayCommand(_model.HandleDefineNewRange, this.AlwaysEnableThisCommand);
            EditMeasScanPropsCommand = new RelayCommand(_model.HandleEditMeasScanProps, this.AlwaysEnableThisCommand);
            SaveMeasPropertiesCommand = new RelayCommand(_model.HandleSaveMeasScanProps, this.AlwaysEnableThisCommand);
            EditCellCalibrationCommand = new RelayCommand(_model.HandleEditCellCalibration, this.AlwaysEnableThisCommand);
            SaveEditCellCalibrationCommand = new RelayCommand(_model.HandleSaveEditCellCalibration, this.AlwaysEnableThisCommand);
            RevertToArchivedCellCalibrationCommand = new RelayCommand(_model.HandleRevertToArchivedCellCalibration, this.AlwaysEnableThisCommand);
            EditProbeCalibrationCommand = new RelayCommand(_model.HandleEditProbeCalibration, this.AlwaysEnableThisCommand);
            SaveEditProbeCalibrationCommand = new RelayCommand(_model.HandleSaveEditProbeCalibration, this.AlwaysEnableThisCommand);
            RevertToArchivedProbeCalibrationCommand = new RelayCommand(_model.HandleRevertToArchivedProbeCalibration, this.AlwaysEnableThisCommand);
            ViewStdRefTableInMultiVuCommand = new RelayCommand(_model.HandleViewStdRefTableInMV, this.AlwaysEnableThisCommand);
            ViewInterpolatedStdRefTableInMultiVuCommand = new RelayCommand(_model.HandleViewInterpolatedStdRefTableInMV, this.AlwaysEnableThisCommand);
            OpenContainingFolderOfStdRefTableCommand = new RelayCommand(_model.HandleOpenContainingFolderOfStdRefTable, this.AlwaysEnableThisCommand);
            // Raised by the view's double-click on a project tree node; the model receives
            // whatever parameter the view binds.
            ProjectTreeItemDoubleClickCommand = new RelayCommand(_model.HandleProjectTreeDoubleClick, this.AlwaysEnableThisCommand);
           
            // Sequence save commands for GUI
            this.SeqSaveThermalExpansionCommand = new RelayCommand(_model.HandleSeqSaveThermalExpansionMeas, this.AlwaysEnableThisCommand);
            this.SeqSaveMagnetoStrictionCommand = new RelayCommand(_model.HandleSeqSaveMagnetostrictionMeas, this.AlwaysEnableThisCommand);
            this.SeqSaveContinuousCommand = new RelayCommand(_model.HandleSeqSaveContinuousMeas, this.AlwaysEnableThisCommand);
        }

        /// <summary>
        /// Tick handler of the 2-second timer; sender and args are unused and the call goes
        /// straight to the model.
        /// </summary>
        private void UpdateMainDlgFromDoc(object sender, EventArgs e)
        {
            _model.PollDocForMainDialogUpdates();
        }

        /// <summary>
        /// Tick handler of the 1-second timer. Change notifications the model raises in response
        /// are echoed by HandleModelChangeEvent under the same names, which is how the status-bar
        /// getters below get re-read.
        /// </summary>
        private void UpdateStatusDisplay(object sender, EventArgs e)
        {
            _model.UpdateStatuses();
        }

        /// <summary>
        /// CanExecute predicate shared by every command; it returns true for any parameter,
        /// including null.
        /// </summary>
        private bool AlwaysEnableThisCommand(object obj)
        {
            return true;
        }


        #region Methods

        /// <summary>
        /// Routes model change names to subtree rebuilds and then re-raises the same name on this
        /// view model, so wrapper properties with identical names, such as CurrentProjectPath, the
        /// status values and the editors, notify their bindings. The checks are separate ifs, but
        /// each compares against a different literal, so at most one branch runs per event;
        /// unlisted names only get re-raised.
        /// </summary>
        private void HandleModelChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "ViewsTreeList")
            {
                this.UpdateViewsTreeList();
            }
            if (args.PropertyName == "BaselineTableTreeList")
            {
                this.UpdateBaselineTableTreeList();
            }
            if (args.PropertyName == "MeasurementDataTreeList")
            {
                this.UpdateMeasuremeantDataTreeList();
            }
         
            // On a project change the dialog state is polled from the document first, then all
            // three project subtrees and the top-level list are rebuilt. With an empty path, each
            // rebuild assigns an empty header and UpdateTheProjectTree clears the list.
            if (args.PropertyName == "CurrentProjectPath")
            {
                _model.PollDocForMainDialogUpdates();
                DoAllTheProjectTreeUpdates();
            }
            if (args.PropertyName == "CellCalibrationTreeList")
            {
                this.UpdateCellCalibrationList();
            }
            if (args.PropertyName == "ProbeCalibrationTreeList")
            {
                this.UpdateProbeCalibrationList();
            }
            if (args.PropertyName == "StdRefDataTableTreeList")
            {
                this.UpdateStdRefDataTableList();
            }
            // Rebuilds all three calibration subtrees in the order cells, probes, standard
            // reference data; each rebuild assigns through a setter that refreshes
            // CalibrationTreeList.
            if (args.PropertyName == "InitCalTree")
            {
                this.UpdateCellCalibrationList();
                this.UpdateProbeCalibrationList();
                this.UpdateStdRefDataTableList();

            }
            // Runs for every event and after any rebuild, so XAML sees the new trees when it
            // re-reads the property.
            RaisePropertyChanged(args.PropertyName);
        }

        #endregion Methods

        #region Properties for Xaml

        #region main window properties

        /// <summary>
        /// Computed on each read from CurrentProjDisplay with a fixed prefix; it has no
        /// notification of its own, so the title refreshes only when a change named
        /// CurrentProjectTitle is raised.
        /// </summary>
        public string CurrentProjectTitle
        {
            get { return "Dilatometer Option - " + CurrentProjDisplay; }
        }

        public string CurrentProjDisplay
        {
            get 
            {
                if (string.IsNullOrEmpty(CurrentProjectPath))
                { return "";}
                // Only the backslash counts as a separator: a\b\proj1 gives proj1, a path ending
                // in a backslash gives an empty string, and a path with only forward slashes is
                // returned whole.
                var chars = new[] { '\\' };
                var splits = CurrentProjectPath.Split(chars);
                return splits.Last();
            }
        }
   
        /// <summary>
        /// the project path or empty string if not there
        /// </summary>
        public string CurrentProjectPath
        {
            // Reads the model on every access; the documented empty-string case is what
            // CurrentProjDisplay and the tree rebuilds test with IsNullOrEmpty.
            get
            {
                return _model.CurrentProjectPath;
            }
        }

        /// <summary>
        /// true if the project is set (FileManager dll is set and project folder exists)
        /// </summary>
        public bool IsProjectSet
        {
            get
            {
                return _model.IsProjectSet;
            }
        }

        /// <summary>
        /// true if the sample/cell property is set (FileManager dll is set and a sample/cell prop file is set)
        /// </summary>
        public bool IsCurrentSampleCellPropSet
        {
            get
            {
                return _model.IsCurrentSampleCellPropSet;
            }
        }

        /// <summary>
        /// if dll is set or if there are recent projects list them for the menu
        /// </summary>
        public ObservableCollection<MenuItem> RecentProjects
        {
            // Builds a new collection of MenuItems on every read, so each binding refresh creates
            // fresh controls; an empty model list gives an empty menu. MenuItem is a WPF control,
            // so this getter has to run on the UI thread, as binding reads do.
            get
            {
                var mList = new ObservableCollection<MenuItem>();
                foreach (var item in _model.RecentProjects)
                {
                  
                    // Each entry serves both as the visible header and as the parameter passed to
                    // OpenRecentProjectCommand.
                    var mItem = new MenuItem
                    {
                        Header = item, 
                        Command = OpenRecentProjectCommand,
                        CommandParameter = item
                    };
                    mList.Add(mItem);
                }
                return mList;
            }
        }
        #endregion

        #region Properties for project tree
        /// <summary>
        /// Shared selection slot written by both the SelectedProjectTreeItem and
        /// SelectedCalibrationTreeItem setters, so it holds whichever of the two trees was selected
        /// last. The setter raises a change even when the value is unchanged.
        /// </summary>
        public ProjectTreeItem TreeSelectedItem
        {
            get { return _treeSelectedItem; }
            set
            {
                _treeSelectedItem = value;
                RaisePropertyChanged("TreeSelectedItem");
            }
        }
        private ProjectTreeItem _treeSelectedItem;

        /// <summary>
        /// Remembered across rebuilds: the Update...List methods compare new nodes against this
        /// item's type, name and path to reselect it. Setting it raises two notifications, one for
        /// itself and one through TreeSelectedItem.
        /// </summary>
        public ProjectTreeItem SelectedProjectTreeItem
        {
            get { return _selectedProjectTreeItem; }
            set
            {
                _selectedProjectTreeItem = value; // keeps track of selected dude for repopulation purposes
                RaisePropertyChanged("SelectedProjectTreeItem");
                TreeSelectedItem = value;  // assigned to the tree
            }
        }
        private ProjectTreeItem _selectedProjectTreeItem;

        /// <summary>
        /// Top-level project tree holding, in this order, the measurement data, baseline table and
        /// views headers. The rebuilds read old expansion state from indices 0, 1 and 2
        /// respectively, so this order must not change.
        /// </summary>
        public ObservableCollection<ProjectTreeItem> ProjectTreeList
        {
            get { return _projectTreeList; }
            set
            {
                _projectTreeList = value;
                RaisePropertyChanged("ProjectTreeList");
            }
        }
        private ObservableCollection<ProjectTreeItem> _projectTreeList;

        /// <summary>
        /// Rebuilds the three subtrees in order; each assignment through a setter already
        /// repopulates ProjectTreeList, so the final call only repeats that with the three new
        /// headers. A later subtree's rebuild reads its old state from its own index, which still
        /// holds its old header at that moment.
        /// </summary>
        private void DoAllTheProjectTreeUpdates()
        {
            this.UpdateMeasuremeantDataTreeList();
            this.UpdateBaselineTableTreeList();
            this.UpdateViewsTreeList();
            this.UpdateTheProjectTree();
        }

        /// <summary>
        /// Clears and refills the existing collection rather than replacing it, so the bound
        /// control keeps the same instance. A header that has not been built yet is added as a null
        /// entry, which the index checks in the rebuilds allow for.
        /// </summary>
        private void UpdateTheProjectTree()
        {
            if (string.IsNullOrEmpty(CurrentProjectPath)) 
            {
                ProjectTreeList.Clear();
                return;
            } 
            
            ProjectTreeList.Clear();
            ProjectTreeList.Add(MeasurementDataTreeList);
            ProjectTreeList.Add(BaselineTableTreeList);
            ProjectTreeList.Add(ViewsTreeList);
            // ObservableCollection raises its own collection-change events; this extra
            // notification is for bindings on the property itself.
            RaisePropertyChanged("ProjectTreeList");
        }

        /// <summary>
        /// The setter repopulates ProjectTreeList immediately but raises no change for this
        /// property; when the rebuild came from the model, HandleModelChangeEvent's echo of the
        /// same name covers that.
        /// </summary>
        public MeasurementDataHeaderViewModel MeasurementDataTreeList
        {
            get { return _measurementDataTreeList; }
            set
            {
                _measurementDataTreeList = value;
                this.UpdateTheProjectTree();
            }
        }
        private MeasurementDataHeaderViewModel _measurementDataTreeList;

        /// <summary>
        /// Builds a new measurement data header with one child per sample/cell property; under each
        /// go the completed regions whose SamplePropertiesId equals that property's Path, then the
        /// running measurement if it belongs to the current property. Errors are caught per region,
        /// per property and for the whole tree, so a failing item is skipped and the rest is still
        /// built.
        /// </summary>
        private void UpdateMeasuremeantDataTreeList()
        {
            try
            {
                // With no project or no property list, an empty header still replaces the subtree;
                // with an empty path UpdateTheProjectTree then clears the whole list.
                var measureDataTree = new MeasurementDataHeaderViewModel(_model);
                if (string.IsNullOrEmpty(CurrentProjectPath) || _model.SampleCellPropsList == null)
                {
                    MeasurementDataTreeList = measureDataTree;
                    return; // this is not the reshoost you are looking for
                }
                foreach (var sepc in _model.SampleCellPropsList)
                {
                    try
                    {
                        var sepcTree = new SampleCellPropertyHeaderViewModel(_model, sepc);
                        if (_model.MeasurementRegionsList != null)
                        {
                            foreach (var mr in _model.MeasurementRegionsList)
                            {
                                // Regions are linked to their property only by comparing
                                // SamplePropertiesId with the property Path as strings; a region
                                // whose id matches no property is shown nowhere.
                                if (mr.SamplePropertiesId != sepc.Path) {continue;}
                                //ignore if there is a measurement running in this scan
                                if (CurrentRunningMeasurement != null && CurrentRunningMeasurement.Region == mr.MeasurementRegionName 
                                    && (CurrentRunningMeasurement.CaptureStatus.ToUpper().Contains("RUNNING")
                                        || CurrentRunningMeasurement.CaptureStatus.ToUpper().Contains("CLEANING UP")))
                                {
                                    // A region whose name equals the running measurement's Region
                                    // is left out while its status contains RUNNING or CLEANING
                                    // UP, case-insensitive. During cleanup it appears nowhere,
                                    // because the running node below is added only when the status
                                    // contains RUNNING.
                                    continue;
                                } 
                                try
                                {
                                    // Region types other than the three handled cases add no node
                                    // and raise no error.
                                    switch (mr.MeasRegionType)
                                    {
                                        case MeasurementRegionContainer.RegionType.vsT:
                                            var vsTTree = new TemperatureScanRegionNotRunningViewModel(_model, mr);
                                            sepcTree.Children.Add(vsTTree);
                                            break;
                                        case MeasurementRegionContainer.RegionType.vsH:
                                            var vsHTree = new FieldScanRegionNotRunningViewModel(_model, mr);
                                            sepcTree.Children.Add(vsHTree);
                                            break;
                                        case MeasurementRegionContainer.RegionType.continuous:
                                            var vsCTree = new ContinuousScanRegionNotRunningViewModel(_model, mr);
                                            sepcTree.Children.Add(vsCTree);
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    var msg = "Error adding completed measurement region: " + ex.Message;
                                    msg += "\n\nName and Properties = " + mr.NameAndPropString;
                                    msg += "\nPath = " + mr.Path;
                                    // The failing region is skipped and the loop goes on with the
                                    // next region of the same property.
                                    _msgBox.ShowError(msg);
                                }
                            }
                        }
                        //now add the currently running measurement if IT CONTAINS THE CURRENT SAMPLE CELL PROPS
                        var cmr = this.CurrentRunningMeasurement;
                        // The running measurement is attached only under the property whose Path
                        // equals the model's CurrentSampleCellPropPath, so at most one property
                        // node receives it.
                        if (cmr != null 
                            && cmr.CaptureStatus.ToUpper().Contains("RUNNING") 
                            && this._model.CurrentSampleCellPropPath == sepc.Path)
                        {
                            try
                            {
                                // MeasureType is matched by exact, case-sensitive string; any
                                // other value throws, the catch below reports it, and the property
                                // node is kept without a running child.
                                switch (cmr.MeasureType)
                                {
                                    case "Temperature Scan":
                                        var vsTTree = new TemperatureScanRegionRunningViewModel(_model, cmr);
                                        sepcTree.Children.Add(vsTTree);
                                        break;
                                    case "Field Scan":
                                        var vsHTree = new FieldScanRegionRunningViewModel(_model, cmr);
                                        sepcTree.Children.Add(vsHTree);
                                        break;
                                    case "Continuous Measure":
                                        var vsCTree = new ContinuousScanRegionRunningViewModel(_model, cmr);
                                        sepcTree.Children.Add(vsCTree);
                                        break;
                            
                                    default:
                                        var msg = "Illegal running measurement type: " + cmr.MeasureType;
                                        throw new ApplicationException(msg);
                                
                                }
                            }
                            catch (Exception ex)
                            {
                                var msg = "Error adding current measurement scan: " + ex.Message;
                                msg += "\n\nName = " + cmr.Name;
                                msg += "\nPath = " + cmr.Path;
                                _msgBox.ShowError(msg);
                            }
                        }
                        // The property node is added even when some of its regions failed, because
                        // those errors were caught inside.
                        measureDataTree.Children.Add(sepcTree);
                    }
                    catch (Exception ex)
                    {
                        var msg = "Error adding sample/cell property: " + ex.Message;
                        msg += "\n\nName and Properties= " + sepc.NameAndPropString;
                        msg += "\nPath = " + sepc.Path;
                        _msgBox.ShowError(msg);
                    }
                }

                // keep the tree expansion state
                if (ProjectTreeList != null && ProjectTreeList.Count != 0 && ProjectTreeList[0] != null)
                {
                    // The header at index 0 is the one this rebuild replaces. Its expansion is
                    // copied to the new header, and property nodes are re-expanded when their Path
                    // matches an expanded old node. Region nodes get no state copied. On the first
                    // build the list is empty and nothing is carried over.
                    var thisOne = ProjectTreeList[0];
                    if (thisOne.IsExpanded) { measureDataTree.IsExpanded = true; } // expanded tree but no selected dude (kept the dude from being added)
                    // Paths of the expanded old property nodes: if old nodes A and B existed and
                    // only B was expanded, only the new node with B's path is expanded.
                    var expandedItems = (from sampCellItem in thisOne.Children where sampCellItem.IsExpanded select sampCellItem.Path).ToList();
                    foreach (var item in measureDataTree.Children)
                    {
                        foreach (var itm in expandedItems)
                        {
                            if (item.Path != itm) { continue; }
                            item.IsExpanded = true; 
                            break;
                        }
                    }

                    // keep the selection
                    if (SelectedProjectTreeItem != null)
                    {
                        // The header is matched by its fixed name, property nodes by Path; a match
                        // is reselected by setting IsSelected on the new node.
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.ProjectTreeHeader 
                            && SelectedProjectTreeItem.Name == "Measurement Data")
                        {
                            measureDataTree.IsSelected = true;
                        }
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.SampleCellProperty 
                            && measureDataTree.Children.Count > 0)
                        {
                            foreach (var item in measureDataTree.Children)
                            {
                                if (SelectedProjectTreeItem.Path != item.Path) { continue; }
                                item.IsSelected = true;
                                break;
                            }
                        }
                        // For a selected scan, the search stops at the first matching child across
                        // all properties, and the found flag breaks the outer loop once the inner
                        // loop has selected a node.
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.MeasurementScan
                            && measureDataTree.Children.Count > 0)
                        {
                            var found = false;
                            foreach (var item in measureDataTree.Children)
                            {
                                if (found) { break; }
                                if (item.Children.Count > 0)
                                {
                                    foreach (var node in item.Children)
                                    {
                                        // being filled in by type if the path is null
                                        if (string.IsNullOrEmpty(SelectedProjectTreeItem.Path))
                                        {  
                                            // A selected item with a null or empty Path is matched
                                            // only by Name and never reaches the path comparison
                                            // below.
                                            if (SelectedProjectTreeItem.Name != node.Name) {continue;}

                                            node.IsSelected = true;
                                            found = true;
                                            break;
                                        }
                            
                                        if (SelectedProjectTreeItem.Path != node.Path) { continue; }
                                        node.IsSelected = true;
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Assigning through the setter is what puts the new header into ProjectTreeList;
                // until then the old tree stays visible.
                MeasurementDataTreeList = measureDataTree;
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the per-item handlers, for example during the
                // state copy; the setter is then never reached and the previous header stays in
                // place.
                var msg = "Error adding measurement data header: " + ex.Message;
                msg += "\n\nCheck current sample/cell property path  = " + this._model.CurrentSampleCellPropPath;
                _msgBox.ShowError(msg);
            }
        }

        public BaselineTableHeaderViewModel BaselineTableTreeList
        {
            get { return _baselineTableTreeList; }
            set
            {
                _baselineTableTreeList = value;
                // Like the measurement setter, this repopulates ProjectTreeList but raises no
                // change for this property itself.
                this.UpdateTheProjectTree();
            }
        }
        private BaselineTableHeaderViewModel _baselineTableTreeList;

        /// <summary>
        /// Builds the baseline table header with the finished tables first, followed by one pending
        /// node per name in GeneratingBaselineTablesList. Each item is wrapped in its own try, so a
        /// bad table is reported and skipped.
        /// </summary>
        private void UpdateBaselineTableTreeList()
        {
            try
            {
                var baselineTableTree = new BaselineTableHeaderViewModel(_model);
                if (string.IsNullOrEmpty(CurrentProjectPath) || _model.BaselineTablesList == null)
                {
                    BaselineTableTreeList = baselineTableTree;
                    return; // this is not the reshoost you are looking for
                }

                foreach (var bt in _model.BaselineTablesList)
                {
                    try
                    {
                        // Table types other than ThermalExpansion and Magnetostriction are skipped
                        // without an error.
                        switch (bt.BaselineTableType)
                        {
                            case BaselineTableType.ThermalExpansion:
                                var btTempTree = new BaselineTableVsTemperatureViewModel(_model, bt);
                                baselineTableTree.Children.Add(btTempTree);
                                break;
                            case BaselineTableType.Magnetostriction:
                                var btFieldTree = new BaselineTableVsFieldViewModel(_model, bt);
                                baselineTableTree.Children.Add(btFieldTree);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        var msg = "Error adding baseline table: " + ex.Message;
                        msg += "\n\nName and Properties = " + bt.NameAndPropString;
                        msg += "\nPath = " + bt.Path;
                        _msgBox.ShowError(msg);
                    }
                }

                // Pending tables are known only by name, so they are shown, and later reselected,
                // by name rather than by path.
                var btList = _model.GeneratingBaselineTablesList;
                if (btList != null)
                {
                    foreach (var btName in btList)
                    {
                        try
                        {
                            var btPendingTree = new BaselineTablePendingViewModel(_model, btName);
                            baselineTableTree.Children.Add(btPendingTree);
                        }
                        catch (Exception ex)
                        {
                            var msg = "Error adding pending baseline table: " + ex.Message;
                            msg += "\n\nName = " + btName;
                            _msgBox.ShowError(msg);
                        }
                    }
                }
                // keep the tree expansion state
                if (ProjectTreeList != null && ProjectTreeList.Count != 0 && ProjectTreeList[1] != null)
                {
                    // Only the header's own expansion is carried over from index 1; no child
                    // expansion is copied.
                    var thisOne = ProjectTreeList[1];
                    if (thisOne.IsExpanded)
                    {
                        baselineTableTree.IsExpanded = true;
                    } // expanded tree but no selected dude (kept the dude from being added)

                    // keep the selection

                    if (SelectedProjectTreeItem != null)
                    {
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.ProjectTreeHeader 
                            && SelectedProjectTreeItem.Name == "Baseline Tables")
                        {
                            baselineTableTree.IsSelected = true;
                        }
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.BaselineTable 
                            && baselineTableTree.Children.Count > 0)
                        {
                            foreach (var item in baselineTableTree.Children)
                            {
                                // The subtype tested is that of the selected item, so for a
                                // pending selection every child, finished or pending, is compared
                                // by Name; otherwise the comparison is by Path.
                                if (SelectedProjectTreeItem.ItemSubType == ProjectTreeItem.ProjectTreeItemSubType.BaselinePending)
                                {
                                    if (SelectedProjectTreeItem.Name != item.Name) { continue; }
                                    item.IsSelected = true;
                                    break;
                                }
                                if (SelectedProjectTreeItem.Path != item.Path) { continue; }
                                item.IsSelected = true;
                                break;
                            }
                        }
                    }
                }
                // Assigning through the setter places the new header at index 1 of
                // ProjectTreeList.
                BaselineTableTreeList = baselineTableTree;
            }
            catch (Exception ex)
            {
                var msg = "Error adding baseline table data header: " + ex.Message;
                _msgBox.ShowError(msg);
            }
        }

        public ViewHeaderViewModel ViewsTreeList
        {
            get { return _viewsTreeList; }
            set
            {
                _viewsTreeList = value;
                this.UpdateTheProjectTree();
            }
        }
        private ViewHeaderViewModel _viewsTreeList;

        /// <summary>
        /// Builds the views header with children ordered by ViewName using the default string
        /// comparer, which compares strings by the current culture. The same ordering is applied on
        /// every rebuild, so the list does not follow the model's own order.
        /// </summary>
        private void UpdateViewsTreeList()
        {
            try
            {
                var asBuilt = new ViewHeaderViewModel(_model);
                if (string.IsNullOrEmpty(CurrentProjectPath) || _model.ViewsList == null)
                {
                    ViewsTreeList = asBuilt;
                    return; // this is not the reshoost you are looking for
                }

                var sortedItems = _model.ViewsList.OrderBy(x => x.ViewName).ToList();
                foreach (var bc in sortedItems)
                {
                    try
                    {
                        // Each container type picks a streaming or not-streaming node depending on
                        // whether RunStatus contains STREAMING, case-insensitive. The is checks
                        // run in this order and a container of any other type produces no node.
                        if (bc is ThermalExpansionViewContainer)
                        {
                            if (bc.RunStatus.ToUpper().Contains("STREAMING"))
                            {
                                var te = new ThermalExpansionViewStreamingViewModel(_model, bc as ThermalExpansionViewContainer);
                                asBuilt.Children.Add(te);
                            }
                            else
                            {
                                var te = new ThermalExpansionViewNotStreamingViewModel(_model, bc as ThermalExpansionViewContainer);
                                asBuilt.Children.Add(te);
                            }
                        }
                        else if (bc is MagnetostrictionViewContainer)
                        {
                            if (bc.RunStatus.ToUpper().Contains("STREAMING"))
                            {
                                var ms = new MagnetostrictionViewStreamingViewModel(_model, bc as MagnetostrictionViewContainer);
                                asBuilt.Children.Add(ms);
                            }
                            else
                            {
                                var ms = new MagnetostrictionViewNotStreamingViewModel(_model, bc as MagnetostrictionViewContainer);
                                asBuilt.Children.Add(ms);
                            }
                        }
                        else if (bc is RawDilationViewContainer)
                        {
                            if (bc.RunStatus.ToUpper().Contains("STREAMING"))
                            {
                                var rd = new RawDilationViewStreamingViewModel(_model, bc as RawDilationViewContainer);
                                asBuilt.Children.Add(rd);
                            }
                            else
                            {
                                var rd = new RawDilationViewNotStreamingViewModel(_model, bc as RawDilationViewContainer);
                                asBuilt.Children.Add(rd);
                            }
                        }
                        else if (bc is MergedViewContainer)
                        {
                            if (bc.RunStatus.ToUpper().Contains("STREAMING"))
                            {
                                var mg = new CombinedViewStreamingViewModel(_model, bc as MergedViewContainer);
                                asBuilt.Children.Add(mg);
                            }
                            else
                            {
                                var mg = new CombinedViewNotStreamingViewModel(_model, bc as MergedViewContainer);
                                asBuilt.Children.Add(mg);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failing view is skipped and the remaining views are still added.
                        var msg = "Error adding view: " + ex.Message;
                        msg += "\n\nName and status= " + bc.NameAndStatus;
                        msg += "\nPath = " + bc.Path;
                        _msgBox.ShowError(msg);
                    }
                }

                // keep the tree expansion state
                if (ProjectTreeList != null && ProjectTreeList.Count != 0 && ProjectTreeList[2] != null)
                {
                    // Only the header's expansion is copied from index 2; a selected view is
                    // matched by Path, the header by the fixed name Views.
                    var thisOne = ProjectTreeList[2];
                    if (thisOne.IsExpanded) { asBuilt.IsExpanded = true; } // expanded tree but no selected dude (kept the dude from being added)

                    // keep the selection
                    
                    if (SelectedProjectTreeItem != null)
                    {
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.ProjectTreeHeader 
                            && SelectedProjectTreeItem.Name == "Views")
                        {
                            asBuilt.IsSelected = true;
                        }
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.View 
                            && asBuilt.Children.Count > 0)
                        {
                            foreach (var item in asBuilt.Children)
                            {
                                if (SelectedProjectTreeItem.Path != item.Path) { continue; }
                                item.IsSelected = true;
                                break;
                            }
                        }
                    }
                }
                // Assigning through the setter places the new header at index 2 of
                // ProjectTreeList.
                ViewsTreeList = asBuilt;
            }
            catch (Exception ex)
            {
                var msg = "Error updating the view data header: " + ex.Message;
                _msgBox.ShowError(msg);
            }
        }

        /// <summary>
        /// Like SelectedProjectTreeItem, this also sets TreeSelectedItem; the calibration rebuilds
        /// below restore selection from SelectedProjectTreeItem, not from this property.
        /// </summary>
        public ProjectTreeItem SelectedCalibrationTreeItem
        {
            get { return _selectedCalibrationTreeItem; }
            set
            {
                _selectedCalibrationTreeItem = value; // keeps track of selected dude for repopulation purposes
                RaisePropertyChanged("SelectedCalibrationTreeItem");
                TreeSelectedItem = value;  // assigned to the tree
            }
        }
        private ProjectTreeItem _selectedCalibrationTreeItem;

        /// <summary>
        /// Top-level calibration tree: index 0 holds CellProbeCalibrationsList, whose children are
        /// cells at 0 and probes at 1, and index 1 holds StdRefDataTableList. The rebuilds read old
        /// state from exactly these positions.
        /// </summary>
        public ObservableCollection<ProjectTreeItem> CalibrationTreeList
        {
            get { return _calibrationTreeList; }
            set
            {
                _calibrationTreeList = value;
                RaisePropertyChanged("CalibrationTreeList");
            }
        }
        private ObservableCollection<ProjectTreeItem> _calibrationTreeList;

        /// <summary>
        /// Clears and refills the existing collection; unlike UpdateTheProjectTree it has no
        /// empty-project check, so the calibration tree is filled whether or not a project is open.
        /// </summary>
        private void UpdateTheCalibrationTree()
        {
            CalibrationTreeList.Clear();
            CalibrationTreeList.Add(CellProbeCalibrationsList);
            CalibrationTreeList.Add(StdRefDataTableList);
            RaisePropertyChanged("CalibrationTreeList");
        }

        public CalibrationsHeaderViewModel CellProbeCalibrationsList
        {
            get { return _cellProbeCalibrationsList; }
            set
            {
                // Assigning a new combined header rebuilds CalibrationTreeList right away, but the
                // new header's Children stay as given until a cell or probe setter refills them.
                _cellProbeCalibrationsList = value;
                this.UpdateTheCalibrationTree();
            }
        }
        private CalibrationsHeaderViewModel _cellProbeCalibrationsList;

        /// <summary>
        /// The setter refills the children of CellProbeCalibrationsList, which in turn refreshes
        /// CalibrationTreeList, so one assignment updates both levels.
        /// </summary>
        public CellHeaderViewModel CellCalibrationList
        {
            get { return _cellCalibrationList; }
            set
            {
                _cellCalibrationList = value;
                UpdateCellProbeCalibrationsHeaderList();
            }
        }
        private CellHeaderViewModel _cellCalibrationList;

        public ProbeHeaderViewModel ProbeCalibrationList
        {
            get { return _probeCalibrationList; }
            set
            {
                _probeCalibrationList = value;
                UpdateCellProbeCalibrationsHeaderList();
            }
        }
        private ProbeHeaderViewModel _probeCalibrationList;

        /// <summary>
        /// Cells always come first and probes second; the expansion code in both rebuilds reads
        /// them from Children[0] and Children[1].
        /// </summary>
        private void UpdateCellProbeCalibrationsHeaderList()
        {
            CellProbeCalibrationsList.Children.Clear();
            CellProbeCalibrationsList.Children.Add(CellCalibrationList); 
            CellProbeCalibrationsList.Children.Add(ProbeCalibrationList);
            this.UpdateTheCalibrationTree();
        }
        
        /// <summary>
        /// Builds the cell header with one node per serial number in CellSerialNumbersList, holding
        /// every calibration for that number: current versions as CellSerialNumberVersionViewModel,
        /// others as CellSerialNumberArchivedVersionViewModel, which alone is built without the
        /// model.
        /// </summary>
        private void UpdateCellCalibrationList()
        {
            try
            {
                var cellTree = new CellHeaderViewModel();

                foreach (var cellSN in _model.CellSerialNumbersList)
                {
                    // Fetched before the inner try, so a failure here ends the whole cell rebuild
                    // through the outer handler instead of skipping one serial number; the result
                    // is also used in the catch below for its Path.
                    var cell = _model.GetCurrentCellCalibrationForSerialNumber(cellSN);
                    try
                    {
                        var cellSerialNumberTree = new CellSerialNumberViewModel(_model, cell);
                        var cellsList = _model.GetListOfCellCalibrationsForSerialNumber(cellSN);
                        foreach (var item in cellsList)
                        {
                            try
                            {
                                if (item.IsCurrent)
                                {
                                    var curr = new CellSerialNumberVersionViewModel(_model, item);
                                    cellSerialNumberTree.Children.Add(curr);
                                }
                                else
                                {
                                    var archived = new CellSerialNumberArchivedVersionViewModel(item);
                                    cellSerialNumberTree.Children.Add(archived);
                                }
                            }
                            catch (Exception ex)
                            {
                                var msg = "Error adding cell calibration: " + ex.Message;
                                msg += "\n\nSerial Number= " + item.SerialNumber;
                                msg += "\nPath = " + item.Path;
                                _msgBox.ShowError(msg);
                            }
                        }
                        // The serial-number node is added even if some of its calibrations failed,
                        // since those errors were caught per item.
                        cellTree.Children.Add(cellSerialNumberTree);
                    }
                    catch (Exception ex)
                    {
                        var msg = "Error adding current cell calibration to Cell Serial Number: " + ex.Message;
                        msg += "\n\nSerial Number= " + cellSN;
                        msg += "\nPath = " + cell.Path;
                        _msgBox.ShowError(msg);
                    }
                }

                // keep the tree expansion state
                if (CalibrationTreeList != null && CalibrationTreeList.Count != 0 && CalibrationTreeList[0] != null
                    && CalibrationTreeList[0].Children.Count > 0)
                {
                    // Old state comes from CalibrationTreeList[0].Children[0], the cell header
                    // being replaced; serial-number nodes whose Path matches an expanded old one
                    // are re-expanded, one level deep.
                    var thisOne = CalibrationTreeList[0].Children[0];

                    if (thisOne.IsExpanded) { cellTree.IsExpanded = true; } // expanded tree but no selected dude (kept the dude from being added)
                    var expandedItems = (from cellItem in thisOne.Children where cellItem.IsExpanded select cellItem.Path).ToList();
                    // loop over cell serial numbers
                    foreach (var item in cellTree.Children)
                    {
                        foreach (var itm in expandedItems)
                        {
                            if (item.Path != itm) { continue; }
                            item.IsExpanded = true; 
                            break;
                        }
                    }

                    // keep the selection
                    if (SelectedProjectTreeItem != null)
                    {
                        // Selection is restored from SelectedProjectTreeItem: the header by the
                        // name Cells, serial numbers and calibrations by Path, with the found flag
                        // ending the search at the first matching calibration.
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.ProjectTreeHeader 
                            && SelectedProjectTreeItem.Name == "Cells")
                        {
                            cellTree.IsSelected = true;
                        }
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.CellSerialNumber 
                            && cellTree.Children != null && cellTree.Children.Count > 0)
                        {
                            foreach (var item in cellTree.Children)
                            {
                                if (SelectedProjectTreeItem.Path != item.Path) { continue; }
                                item.IsSelected = true;
                                break;
                            }
                        }
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.CellCalibration 
                            && cellTree.Children != null && cellTree.Children.Count > 0)
                        {
                            var found = false;
                            foreach (var item in cellTree.Children)
                            {
                                if (found) { break; }
                                if (item.Children.Count > 0)
                                {
                                    foreach (var node in item.Children)
                                    {
                                        if (SelectedProjectTreeItem.Path != node.Path) { continue; }
                                        node.IsSelected = true;
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Assigning through the setter puts the new header into the combined calibration
                // header and the top-level list.
                CellCalibrationList = cellTree;
            }
            catch (Exception ex)
            {
                var msg = "Error updating the cell calibration header: " + ex.Message;
                _msgBox.ShowError(msg);
            }
        }

        /// <summary>
        /// Mirrors the cell rebuild for probes, with one difference: archived probe nodes are also
        /// given the model.
        /// </summary>
        private void UpdateProbeCalibrationList()
        {
            try
            {
                var probeTree = new ProbeHeaderViewModel();

                foreach (var probeSN in _model.ProbeSerialNumbersList)
                {
                    var probe = _model.GetCurrentProbeCalibrationForSerialNumber(probeSN);
                    try
                    {
                        var probeSerialNumberTree = new ProbeSerialNumberViewModel(_model, probe);
                        var probesList = _model.GetListOfProbeCalibrationsForSerialNumber(probeSN);

                        foreach (var item in probesList)
                        {
                            try
                            {
                                if (item.IsCurrent)
                                {
                                    var curr = new ProbeSerialNumberVersionViewModel(_model, item);
                                    probeSerialNumberTree.Children.Add(curr);
                                }
                                else
                                {
                                    var archived = new ProbeSerialNumberArchivedVersionViewModel(_model, item);
                                    probeSerialNumberTree.Children.Add(archived);
                                }
                            }
                            catch (Exception ex)
                            {
                                var msg = "Error adding probe calibration: " + ex.Message;
                                msg += "\n\nSerial Number= " + item.SerialNumber;
                                msg += "\nPath = " + item.Path;
                                _msgBox.ShowError(msg);
                            }
                        }
                        probeTree.Children.Add(probeSerialNumberTree);
                    }
                    catch (Exception ex)
                    {
                        var msg = "Error adding current probe calibration to Probe Serial Number: " + ex.Message;
                        msg += "\n\nSerial Number= " + probeSN;
                        msg += "\nPath = " + probe.Path;
                        _msgBox.ShowError(msg);
                    }
                }
                // keep the tree expansion state
                if (CalibrationTreeList != null && CalibrationTreeList.Count != 0 && CalibrationTreeList[0] != null
                    && CalibrationTreeList[0].Children.Count > 1)
                {
                    // Needs at least two children under the combined header, since the probe
                    // header sits at index 1 behind the cell header.
                    var thisOne = CalibrationTreeList[0].Children[1]; 
                    if (thisOne.IsExpanded) { probeTree.IsExpanded = true; } // expanded tree but no selected dude (kept the dude from being added)
                    var expandedItems = (from cellItem in thisOne.Children where cellItem.IsExpanded select cellItem.Path).ToList();
                    foreach (var item in probeTree.Children)
                    {
                        foreach (var itm in expandedItems)
                        {
                            if (item.Path != itm) { continue; }
                            item.IsExpanded = true; 
                            break;
                        }
                    }

                    // keep the selection
                    if (SelectedProjectTreeItem != null)
                    {
                        // Selection follows the same rules as for cells: the header by the name
                        // Probes, serial numbers and calibrations by Path.
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.ProjectTreeHeader 
                            && SelectedProjectTreeItem.Name == "Probes")
                        {
                            probeTree.IsSelected = true;
                        }
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.ProbeSerialNumber 
                            && probeTree.Children != null && probeTree.Children.Count > 0)
                        {
                            foreach (var item in probeTree.Children)
                            {
                                if (SelectedProjectTreeItem.Path != item.Path) { continue; }
                                item.IsSelected = true;
                                break;
                            }
                        }
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.ProbeCalibration 
                            && probeTree.Children != null && probeTree.Children.Count > 0)
                        {
                            var found = false;
                            foreach (var item in probeTree.Children)
                            {
                                if (found) { break; }
                                if (item.Children.Count > 0)
                                {
                                    foreach (var node in item.Children)
                                    {
                                        if (SelectedProjectTreeItem.Path != node.Path) { continue; }
                                        node.IsSelected = true;
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Assigning through the setter refills the combined header, so the cell header is
                // re-added alongside the new probe header.
                ProbeCalibrationList = probeTree;
            }
            catch (Exception ex)
            {
                var msg = "Error updating the probe calibration header: " + ex.Message;
                _msgBox.ShowError(msg);
            }
        }

        public StdRefDataHeaderViewModel StdRefDataTableList
        {
            get { return _stdRefDataTableList; }
            set
            {
                _stdRefDataTableList = value;
                // The setter rebuilds CalibrationTreeList, placing this header at index 1 after
                // the combined cell and probe header.
                this.UpdateTheCalibrationTree();
            }
        }
        private StdRefDataHeaderViewModel _stdRefDataTableList;

        /// <summary>
        /// Builds a flat list of standard reference tables in the model's order, one node per
        /// table; a failing table is reported and skipped.
        /// </summary>
        private void UpdateStdRefDataTableList()
        {
            try
            {
                var stdRefTree = new StdRefDataHeaderViewModel(_model);

                foreach (var item in _model.StdRefTablesList)
                {
                    try
                    {
                        var stdRef = new StdRefDataTableViewModel(item);
                        stdRefTree.Children.Add(stdRef);
                    }
                    catch (Exception ex)
                    {
                        var msg = "Error adding Standard Reference Data Table : " + ex.Message;
                        msg += "\n\nDescription = " + item.NameAndPropString;
                        msg += "\nPath = " + item.Path;
                        _msgBox.ShowError(msg);
                    }
                }
  
                // keep the tree expansion state
                if (CalibrationTreeList != null && CalibrationTreeList.Count != 0 && CalibrationTreeList[1] != null)
                {
                    // Only the header's expansion is copied from CalibrationTreeList[1]; selection
                    // is matched by the header name or by Path.
                    var thisOne = CalibrationTreeList[1];
                    if (thisOne.IsExpanded) { stdRefTree.IsExpanded = true; } // expanded tree but no selected dude (kept the dude from being added)
                    
                    // keep the selection
                    if (SelectedProjectTreeItem != null)
                    {
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.ProjectTreeHeader 
                            && SelectedProjectTreeItem.Name == "Standard Reference Data")
                        {
                            stdRefTree.IsSelected = true;
                        }
                        if (SelectedProjectTreeItem.ItemType == ProjectTreeItem.ProjectTreeItemType.StdRefTable 
                            && stdRefTree.Children.Count > 0)
                        {
                            foreach (var item in stdRefTree.Children)
                            {
                                if (SelectedProjectTreeItem.Path != item.Path) { continue; }
                                item.IsSelected = true;
                                break;
                            }
                        }
                    }
                }
                // Assigning through the setter places the new header in CalibrationTreeList.
                StdRefDataTableList = stdRefTree;
            }
            catch (Exception ex)
            {
                var msg = "Error adding standard reference data header: " + ex.Message;
                _msgBox.ShowError(msg);
            }
        }

        #endregion

        #region Properties moved from sub VMs

        public ObservableCollection<BaselineTableContainer> BaselineTablesList
        {
            get
            {
                // The collection pass-throughs in this region return the model's property on each
                // read; their bindings refresh through the collection's own change events or
                // through HandleModelChangeEvent's echo of the same name.
                return _model.BaselineTablesList;
            }
        }

        public ObservableCollection<StdRefTableContainer> StdRefTablesList
        {
            get
            {
                return _model.StdRefTablesList;
            }
        }

        public ObservableCollection<BaseViewContainer> RunningViewsListAndProperties
        {
            get
            {
                return _model.RunningViewsListAndProperties;
            }
        }

        #endregion




        #region Properties related to Status Bar
        /// <summary>
        /// this property represents the measurement that is currently being run, or null if
        /// there is no measurement running
        /// </summary>
        public MeasurementStatusContainer CurrentRunningMeasurement
        {
            // Every status getter below reads this afresh on each call; the documented null case
            // is what CurrentMeasurementRunStatus checks first.
            get { return _model.CurrentRunningMeasurement; }
        }

      
        #region Properties for measurement running info

        /// <summary>
        /// "type: status" for displaying measurement run status, or empty string if no runs are active
        /// </summary>
        public string CurrentMeasurementRunStatus
        {
            // Formats type and status followed by three dots. While the status contains WAITING
            // FOR TIME the countdown is inserted too: type Field Scan, status Waiting for time and
            // countdown 12 give "Field Scan: Waiting for time (12)......" with six dots, because
            // the general dots are appended after the countdown ones.
            get
            {
                var cm = CurrentRunningMeasurement;
                var retval = "";
                if (cm == null) {return retval;}
                retval = cm.MeasureType + ": " + cm.CaptureStatus;
                if (cm.CaptureStatus.ToUpper().Contains("WAITING FOR TIME")) { retval += " (" + cm.Countdown + ")..."; }
                 retval += "...";
                return retval;
            }
        }
        #endregion

 
        /// <summary>
        /// the cell imbalance represented as text for current measurement running status
        /// </summary>
        public string CellImbalanceForStatus
        {
            get 
            {
                // NaN or an unplugged probe shows "..." instead of a number; otherwise n3 gives
                // three decimals with space grouping, so 1234.5 becomes "1 234.500".
                if (double.IsNaN(_model.CellImbalanceForStatus) || _model.IsProbeUnplugged){
                    return "...";
                }
                return _model.CellImbalanceForStatus.ToString("n3", _statFormat);
            }
        }

        /// <summary>
        /// the feedback status for cell temp nan status this status
        /// </summary>
        public string FeedBackForStatus
        {
            get 
            {
                // Passed through as the model formats it, with no NaN or probe check here.
                return _model.FeedBackForStatus; 
            }
        }
        /// <summary>
        /// the block temperature represented as text for current measurement running status
        /// </summary>
        public string BlockTemperatureForStatus
        {
            get 
            {
                 // Block temperature has no NaN or unplugged-probe check, so a NaN value is shown
                 // as the format's NaN symbol rather than "...".
                 return _model.BlockTemperatureForStatus.ToString("n2", _statFormat);
            }
        }

        /// <summary>
        /// the cell sample temperature represented as text for current measurement running status
        /// </summary>
        public string CellTemperatureForStatus
        {
            get
            {
                // Same rule as the cell imbalance but with two decimals, so 300.456 becomes
                // "300.46".
                if (double.IsNaN(_model.CellTemperatureForStatus) || _model.IsProbeUnplugged)
                {
                   return "...";
                }
                return _model.CellTemperatureForStatus.ToString("n2", _statFormat);
            }
        }

        /// <summary>
        /// the delta represented as text for current measurement running status
        /// </summary>
        public string DeltaForStatus
        {
            get
            {
                // Also shows "..." for NaN or an unplugged probe; 0.5 becomes "0.50".
                if (double.IsNaN(_model.DeltaForStatus) || _model.IsProbeUnplugged)
                {
                    return "...";
                }
                return _model.DeltaForStatus.ToString("n2", _statFormat);
            }
        }
 
        /// <summary>
        /// the field represented as text for current measurement running status
        /// </summary>
        public string FieldForStatus
        {
            get
            {
                // Field has no NaN or probe check; -10000 becomes "-10 000.00" with the space
                // grouping.
                return _model.FieldForStatus.ToString("n2", _statFormat);
            }
        }
        #endregion

        #region properties of editors

        #region sample cell properties

        /// <summary>
        /// editor for new sample cell properties dialog
        /// </summary>
        public SampleCellPropEditor SampleCellPropertyEditor
        {
            // The editor properties are pure pass-throughs: both get and set act on the model's
            // property, so a value set from XAML is stored in the model and this view model keeps
            // no copy. Their bindings refresh when the model raises a change of the same name,
            // which HandleModelChangeEvent echoes.
            get { return _model.SampleCellPropertyEditor; }
            set { _model.SampleCellPropertyEditor = value; }
        }

        /// <summary>
        /// The editor for the dialog used to rename sample/cell properties
        /// </summary>
        public RenameSampleCellPropertyEditor RenameSampleCellPropEditor
        {
            get { return _model.RenameSampleCellPropEditor; }
            set { _model.RenameSampleCellPropEditor = value; }
        }

        /// <summary>
        /// the editor for the new cell constant dialog
        /// </summary>
        public CalcNewCellConstEditor CalcCellConstEditor
        {
            get { return _model.CalcCellConstEditor; }
            set { _model.CalcCellConstEditor = value; }
        }
        #endregion

        #region views
        /// <summary>
        /// editor for the thermal expansion view dialog
        /// </summary>
        public ThermalExpansionViewEditor ThermalExpViewEditor
        {
            // The view dialog editors follow the same pass-through pattern, each one stored only
            // in the model.
            get { return _model.ThermalExpViewEditor; }
            set { _model.ThermalExpViewEditor = value; }
        }

        /// <summary>
        /// editor for the magnetostriction view dialog
        /// </summary>
        public MagnetostrictionViewEditor MagstrictionViewEditor
        {
            get { return _model.MagstrictionViewEditor; }
            set { _model.MagstrictionViewEditor = value; }
        }

        /// <summary>
        /// editor for the raw dilation view dialog
        /// </summary>
        public RawDilationViewEditor RawDilViewEditor
        {
            get { return _model.RawDilViewEditor; }
            set { _model.RawDilViewEditor = value; }
        }

        /// <summary>
        /// editor for merge views dialog
        /// </summary>
        public MergeViewEditor MergeViewsEditor
        {
            get { return _model.MergeViewsEditor; }
            set { _model.MergeViewsEditor = value; }
        }

        /// <summary>
        /// editor for rename views dialog
        /// </summary>
        public RenameViewEditor RenameViewsEditor
        {
            get { return _model.RenameViewsEditor; }
            set { _model.RenameViewsEditor = value; }
        }
        #endregion

        #region run measurements
        /// <summary>
        /// the editor for the run thermal expansion measurement dialog
        /// </summary>
        public RunThermalExpansionMeasurementEditor RunThermalExpMeasurementEditor
        {
            // The run-measurement editors are likewise held in the model.
            get { return _model.RunThermalExpMeasurementEditor; }
            set { _model.RunThermalExpMeasurementEditor = value; }
        }

        /// <summary>
        /// the editor for the run magnetostriction measurement dialog
        /// </summary>
        public RunMagnetostrictionMeasurementEditor RunMagstrictionMeasurementEditor
        {
            get { return _model.RunMagstrictionMeasurementEditor; }
            set { _model.RunMagstrictionMeasurementEditor = value; }
        }

        /// <summary>
        /// the editor for the run continuous measurement dialog
        /// </summary>
        public RunContinuousMeasurementEditor RunContMeasurementEditor
        {
            get { return _model.RunContMeasurementEditor; }
            set { _model.RunContMeasurementEditor = value; }
        }
        #endregion

        #region baseline table
        /// <summary>
        /// the editor for the Create new thermal expansion  dialog
        /// </summary>
        public ThermalExpansionBaselineTableEditor ThermExpBaselineTableEditor
        {
            // Baseline table editors: get and set both go straight to the model.
            get { return _model.ThermExpBaselineTableEditor; }
            set { _model.ThermExpBaselineTableEditor = value; }
        }

        /// <summary>
        /// the editor for the Create new magnetostriction baseline table  dialog
        /// </summary>
        public MagnetostrictionBaselineTableEditor MagstrictionBaselineTableEditor
        {
            get { return _model.MagstrictionBaselineTableEditor; }
            set { _model.MagstrictionBaselineTableEditor = value; }
        }

        /// <summary>
        /// the editor for the edit baseline table dialog
        /// </summary>
        public EditBaselineTableEditor EditTheBaselineTableEditor
        {
            get { return _model.EditTheBaselineTableEditor; }
            set { _model.EditTheBaselineTableEditor = value; }
        }
        #endregion

        #region measurement data

        /// <summary>
        /// Editor for the define new measurement range
        /// </summary>
        public DefineNewRangeEditor DefineNewMeasRangeEditor
        {
            // Measurement data editors, also stored only in the model.
            get { return _model.DefineNewMeasRangeEditor; }
            set { _model.DefineNewMeasRangeEditor = value; }
        }

        /// <summary>
        /// editor for edit meas scan dialog
        /// </summary>
        public EditMeasScanPropertiesDialogEditor EditMeasScanPropertiesEditor
        {
            get { return _model.EditMeasScanPropertiesEditor; }
            set { _model.EditMeasScanPropertiesEditor = value; }
        }
        #endregion
        #region standard calibration

        /// <summary>
        /// the editor for the edit cell calibration dialog
        /// </summary>
        public EditCellCalibrationEditor EditCellCalEditor
        {
            // Calibration editors, stored in the model like the rest.
            get { return _model.EditCellCalEditor; }
            set { _model.EditCellCalEditor = value; }
        }

        /// <summary>
        /// the editor for the edit probe calibration dialog
        /// </summary>
        public EditProbeCalibrationEditor EditProbeCalEditor
        {
            get { return _model.EditProbeCalEditor; }
            set { _model.EditProbeCalEditor = value; }
        }

        #endregion

        #region Sequence editors

        /// <summary>
        /// the editor for the dialog to run sequence thermal expansion measurements
        /// </summary>
        public SeqThermalExpansionMeasurementEditor SeqThermalExpMeasurementEditor
        {
            // Sequence editors, one per measurement kind, also stored in the model.
            get { return _model.SeqThermalExpMeasurementEditor; }
            set { _model.SeqThermalExpMeasurementEditor = value; }
        }

        /// <summary>
        /// the editor for the dialog to run sequence magnetostriction measurements
        /// </summary>
        public SeqMagnetostrictionMeasurementEditor SeqMagstrictionMeasurementEditor
        {
            get { return _model.SeqMagstrictionMeasurementEditor; }
            set { _model.SeqMagstrictionMeasurementEditor = value; }
        }

        /// <summary>
        /// the editor for the dialog to run sequence continuous measurements
        /// </summary>
        public SeqContinuousMeasurementEditor SeqContinuousMeasMeasurementEditor
        {
            get { return _model.SeqContinuousMeasMeasurementEditor; }
            set { _model.SeqContinuousMeasMeasurementEditor = value; }
        }
        #endregion


        #endregion

        #endregion
  
    }
}
