/*
 * Declares the model contract that the DilGui views and view models work against: command
 * handlers, wizard steps, measurement runs, live status values and the data collections shown in
 * the project tree. Handlers take a single object parameter, so each can be called with whatever
 * argument a command supplies. Lookups take a path or serial number string and return a container.
 * Collections are ObservableCollection instances, so WPF bindings see items being added or
 * removed. Property changes travel through the PropertyChanged event inherited from
 * INotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Threading;
using DilatometerOptionController;
using DilGui.Model;
using DilGui.Model.DataContainers;
using DilGui.Model.DialogEditors;
using DilGui.View.Sequences;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using RemoteServerInterface;
using MeasurementType = DilGui.SequenceManager.MeasurementType;

namespace DilGui
{
    /// <summary>
    /// An implementer must raise PropertyChanged with the exact property name for settable status
    /// and editor values, or bound controls keep showing stale data.
    /// </summary>
    public interface IMainModel : INotifyPropertyChanged
    {
        //Event PropertyChangedEventHandler PropertyChanged; provided in INotifyPropertyChanged

        void RaisePropertyChanged(string propertyName); //not really needed for models but included here so view model def works
        /// <summary>
        /// The bool result reports the outcome of the shutdown, so callers can branch on it.
        /// </summary>
        bool ShutdownDoc();
        /// <summary>
        /// Showing an error and logging it are separate calls with nothing linking them, so a
        /// caller wanting both must make both.
        /// </summary>
        void ShowErrorMessage(string errMsg);
        void WriteToDOCErrorLog(string errMsg);
        /// <summary>
        /// The wizard members are independent calls and the interface imposes no order; only the
        /// room-temperature check, the chamber status and the cell-and-probe test return anything
        /// to act on.
        /// </summary>
        void HandleWizardActivate(object obj);
        void DoWizardGoToRoomTemp();
        bool CheckIfChamberIsAtRoomTemp();
        void DoWizardOpenChamber();
        void DoWizardPurgeChamber();
        /// <summary>
        /// Status comes back as string keys and string values, so callers must use the key names
        /// the implementation fills in and parse any numbers themselves.
        /// </summary>
        Dictionary<string, string> GetChamberStatusForWizard();

        /// <summary>
        /// Results come back as a list, so a caller can show each check rather than a single flag.
        /// </summary>
        List<CellAndProbeTestResult> DoWizardRunCellAndProbeTest();
        void HandleNewProject(object obj);
        void HandleOpenProject(object obj);
        void HandleOpenRecentProject(object obj);
        void HandleCloseProject(object obj);
        void HandleStopView(object obj);
        void HandleOpenViewGraph(object obj);
        void HandleNewSampleCellPropertiesActivate(object obj);
        void HandleSampleCellPropSave(object obj);
        void HandleSampleCellPropRename(object obj);
        void HandleSampleCellPropRenameSave(object obj);
        /// <summary>
        /// Each measurement kind declares a Handle member and a separate HandleStartRun member, so
        /// the interface keeps them as two distinct calls.
        /// </summary>
        void HandleRunThermExpansionMeas(object obj);
        void HandleStartRunThermExpansionMeas(object obj);
        void HandleMagnetostrictionMeas(object obj);
        void HandleStartRunMagnetostrictionMeas(object obj);
        void HandleContinuousMeas(object obj);
        void HandleStartRunContinuousMeas(object obj);
        /// <summary>
        /// Abort exists both as a command handler and as a direct call; AbortCurrentMeasurement
        /// returns a bool that code outside the command path can test.
        /// </summary>
        void HandleAbortMeas(object obj);
        bool AbortCurrentMeasurement();
        void HandleThermalExpansionView(object obj);
        void HandleThermExpApplyAndStream(object obj);
        void HandleThermExpSave(object obj);
        void HandleMagnetostrictionView(object obj);
        void HandleMagnetostrictionApplyAndStream(object obj);
        void HandleMagnetostrictionSave(object obj);
        void HandleRawDilationView(object obj);
        void HandleRawDilationApplyAndStream(object obj);
        void HandleRawDilationSave(object obj);
        void HandleMergeView(object obj);
        void HandleMergeApplyAndStream(object obj);
        void HandleMergeSave(object obj);
        void HandleRenameView(object obj);
        void HandleRenameViewSave(object obj);
        void HandleGenerateView(object obj);
        void HandleDuplicateView(object obj);
        void HandleExportViewTo(object obj);
        /// <summary>
        /// Unlike the handlers, this takes a typed path and returns a bool, so it can be called
        /// directly to test for a view's data file.
        /// </summary>
        bool CheckIfViewDatFileExists(string path);
        /// <summary>
        /// Temperature and field baseline tables each have an opening handler and a CreateTable
        /// handler, both taking the same untyped parameter.
        /// </summary>
        void HandleBaselineTableVsTemp(object obj);
        void HandleBaselineTableVsTempCreateTable(object obj);
        void HandleBaselineTableVsField(object obj);
        void HandleBaselineTableVsFieldCreateTable(object obj);
        void HandleEditBaselineTable(object obj);
        void HandleSaveEditBaselineTable(object obj);
        void HandleViewBaselineTableInMv(object obj);
        void HandleViewInterpolatedBaselineTableInMv(object obj);
        void HandleCopyBaselineTableFromAnotherProject(object obj);
        void HandleSaveBaselineTableAs(object obj);
        void HandleCalcNewCellConstantActivate(object obj);
        void HandleCalcNewCellConstantValue(object obj);
        void HandleMeasDataDefineNewRange(object obj);
        void HandleDefineNewRange(object obj);
        void HandleEditMeasScanProps(object obj);
        void HandleSaveMeasScanProps(object obj);
        void HandleEditCellCalibration(object obj);
        void HandleSaveEditCellCalibration(object obj);
        void HandleRevertToArchivedCellCalibration(object obj);
        void HandleEditProbeCalibration(object obj);
        void HandleSaveEditProbeCalibration(object obj);
        void HandleRevertToArchivedProbeCalibration(object obj);
        void HandleViewStdRefTableInMV(object obj);
        void HandleViewInterpolatedStdRefTableInMV(object obj);
        void HandleOpenContainingFolderOfStdRefTable(object obj);
        void HandleProjectTreeDoubleClick(object obj);
        /// <summary>
        /// Returns the shared base container for every scan kind; which derived container comes
        /// back for a given MeasurementType is up to the implementation.
        /// </summary>
        BaseMeasScanContainer GetDefaultsForMeasScan(MeasurementType measType);
        /// <summary>
        /// The container is passed by ref, so the edit can hand the caller a different container
        /// object; the same shape appears in ISequenceManager.
        /// </summary>
        bool DoThermalExpansionSeqCommandEdit(ref TemperatureScanContainer tempScan);
        void HandleSeqSaveThermalExpansionMeas(object obj);
        /// <summary>
        /// Run methods take the container without ref, so they cannot replace the caller's
        /// variable; the bool reports the run's outcome.
        /// </summary>
        bool RunThermExpansionMeas(TemperatureScanContainer tempScan);
        bool HandleMagnetostrictionSeqCommandEdit(ref FieldScanContainer fieldScan);
        void HandleSeqSaveMagnetostrictionMeas(object obj);
        bool RunMagnetostrictionMeas(FieldScanContainer fieldScan);
        bool HandleContinuousSeqCommandEdit(ref ContinuousMeasurementScanContainer contMeasScan);
        void HandleSeqSaveContinuousMeas(object obj);
        bool RunContinuousMeas(ContinuousMeasurementScanContainer contMeasScn);


        //Project & Status Properties
        string BaseDilSystemDirectory { get; set; }
        /// <summary>
        /// RecentProjects and IsProjectSet have no setters, so they change only inside the
        /// implementation, while CurrentProjectPath and the base directory are settable.
        /// </summary>
        List<string> RecentProjects { get; }
        string CurrentProjectPath { get; set; }
        bool IsProjectSet { get; }
        /// <summary>
        /// Status values have setters as well as getters, so code outside the implementation can
        /// also write readings that bindings display.
        /// </summary>
        double CellImbalanceForStatus { get; set; }
        double DisplacementForStatus { get; set; }
        string FeedBackForStatus { get; set; }
        double BlockTemperatureForStatus { get; set; }
        double CellTemperatureForStatus { get; set; }
        double DeltaForStatus { get; set; }
        double FieldForStatus { get; set; }
        string BlockTemperatureStatus { get; set; } //ok, not really "properties"
        string ChamberStatus { get; set; }
        string ProbeStatus { get; set; }
        bool IsProbeUnplugged { get; }

        /// <summary>
        /// Polling and UpdateStatuses are separate void calls; the interface does not say which one
        /// fills the status properties, so check the implementation before changing either.
        /// </summary>
        void PollDocForMainDialogUpdates();
        void UpdateStatuses();


        //View Properties
        ObservableCollection<BaseViewContainer> ViewsList { get; }
        ObservableCollection<BaseViewContainer> RunningViewsListAndProperties { get; }
        BaseViewContainer GetViewProperties(string path);


        //Sample and Cell Properties
        ObservableCollection<string> SampleAndCellPropPathList { get; }
        /// <summary>
        /// Sample-cell properties are held both as path strings and as containers, with a path
        /// lookup between them; IsCurrentSampleCellPropSet has no setter.
        /// </summary>
        SampleCellPropContainer GetSampleCellProperties(string sampleCellPath);
        ObservableCollection<SampleCellPropContainer> SampleCellPropsList { get; }
        string CurrentSampleCellPropPath { get; }
        bool IsCurrentSampleCellPropSet { get; }


        //Measurement Region Properties
        ObservableCollection<MeasurementRegionContainer> MeasurementRegionsList { get; }
        /// <summary>
        /// The running measurement is a status container; GetMeasurementRegionFromMeasurementStatus
        /// maps it to its region container, and the two bool queries report running and finished
        /// state.
        /// </summary>
        MeasurementStatusContainer CurrentRunningMeasurement { get; }
        MeasurementRegionContainer GetMeasurementRegion(string path);
        MeasurementRegionContainer GetMeasurementRegionFromMeasurementStatus(MeasurementStatusContainer measStatus);
        bool IsMeasurementCurrentlyRunning();
        bool IsMeasurementFinished();


        //Baseline Table Properties
        ObservableCollection<BaselineTableContainer> BaselineTablesList { get; }
        BaselineTableContainer GetBaselineTable(string path);
        ObservableCollection<string> GeneratingBaselineTablesList { get; }


        //Standard Reference Table Properties
        ObservableCollection<StdRefTableContainer> StdRefTablesList { get; }
        StdRefTableContainer GetStdRefTable(string stdRefTablePath);


        //Calibration Object Properties
        ObservableCollection<string> CellSerialNumbersList { get; }
        /// <summary>
        /// Calibrations are grouped by serial number: one call lists the calibrations for a serial,
        /// another returns the current one, and version lookups take a path instead.
        /// </summary>
        ObservableCollection<string> ProbeSerialNumbersList { get; }
        ObservableCollection<CellCalibrationContainer> GetListOfCellCalibrationsForSerialNumber(string serialNumber);
        ObservableCollection<ProbeCalibrationContainer> GetListOfProbeCalibrationsForSerialNumber(string serialNumber);
        CalibrationVersionsContainer GetCellCalibrationVersion(string path);
        CalibrationVersionsContainer GetProbeCalibrationVersion(string path);
        CellCalibrationContainer GetCurrentCellCalibrationForSerialNumber(string serialNumber);
        ProbeCalibrationContainer GetCurrentProbeCalibrationForSerialNumber(string serialNumber);

        //Editors (values binded to in GUIs)
        //these are used to hold (non-user-confirmable) data before "save" messages are called to finalize the data
        //note that they are conatained within the Model but NOT THE DAT FILE (which we call temp, for temporary)
        
        //sample and celll prop editor
        SampleCellPropEditor SampleCellPropertyEditor { get; set; }
        /// <summary>
        /// Editor properties have setters, so an editor instance can be replaced; a binding picks
        /// up the new instance only if PropertyChanged is raised for that property.
        /// </summary>
        RenameSampleCellPropertyEditor RenameSampleCellPropEditor { get; set; }
        
        //view properties editor
        ThermalExpansionViewEditor ThermalExpViewEditor { get; set; }
        MagnetostrictionViewEditor MagstrictionViewEditor { get; set; }
        RawDilationViewEditor RawDilViewEditor { get; set; }
        MergeViewEditor MergeViewsEditor { get; set; }
        RenameViewEditor RenameViewsEditor { get; set; }
        
        //meas scan devs
        RunThermalExpansionMeasurementEditor RunThermalExpMeasurementEditor { get; set; }
        RunMagnetostrictionMeasurementEditor RunMagstrictionMeasurementEditor { get; set; }
        RunContinuousMeasurementEditor RunContMeasurementEditor { get; set; }

        //baseline table editor
        ThermalExpansionBaselineTableEditor ThermExpBaselineTableEditor { get; set; }
        MagnetostrictionBaselineTableEditor MagstrictionBaselineTableEditor { get; set; }
        EditBaselineTableEditor EditTheBaselineTableEditor { get; set; }

        //defining a new meas scan range via the baseline table
        CalcNewCellConstEditor CalcCellConstEditor { get; set; }
        DefineNewRangeEditor DefineNewMeasRangeEditor { get; set; }

        //edit meas scan properties
        EditMeasScanPropertiesDialogEditor EditMeasScanPropertiesEditor { get; set; }

        EditCellCalibrationEditor EditCellCalEditor { get; set; }
        EditProbeCalibrationEditor EditProbeCalEditor { get; set; }

        //sequence editors
        SeqThermalExpansionMeasurementEditor SeqThermalExpMeasurementEditor { get; set; }
        SeqMagnetostrictionMeasurementEditor SeqMagstrictionMeasurementEditor { get; set; }
        SeqContinuousMeasurementEditor SeqContinuousMeasMeasurementEditor { get; set; }
    }
}
