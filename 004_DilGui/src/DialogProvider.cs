using System;
using DilGui.ViewModel.WizardViewModels;
using DilGui.View.BaselineTables;
using DilGui.View.RenameSampleCellProperty;
using DilGui.View.RenameView;
using DilGui.View.Sequences;

namespace DilGui
{
    /// <summary>
    /// Creates each dialog with the main view model as its data context. The dialogs whose window
    /// class does not exist yet throw, naming the missing window.
    /// </summary>
    public class DialogProvider : IDialogProvider
    {
        public MainViewModel DataContextProvider { get; set; }

        private static Exception Missing(string window)
        {
            return new NotImplementedException("The " + window + " window does not exist yet.");
        }

        public IWizardDialog GetWizardDialog(WizardViewModel wizViewModel) { throw Missing("WizardDialog"); }

        public INewSampleAndCellPropertiesDialog GetNewSampleAndCellPropertiesDialog() { return new NewSampleAndCellPropertiesDialog(DataContextProvider); }

        public IRenameSampleCellPropertyDialog GetRenameSampleCellPropertyDialog() { return new RenameSampleCellPropertyDialog(DataContextProvider); }

        public IRunThermalExpansionMeasurementDialog GetThermalExpansionMeasurementDialog() { throw Missing("RunThermalExpansionMeasurementDialog"); }

        public IRunMagnetostrictionMeasurementDialog GetMagnetostrictionMeasurementDialog() { throw Missing("RunMagnetostrictionMeasurementDialog"); }

        public IRunContinuousMeasurementDialog GetContinuousMeasurementDialog() { throw Missing("RunContinuousMeasurementDialog"); }

        public IDefineNewRangeDialog GetDefineNewRangeDialog() { throw Missing("DefineNewRangeDialog"); }

        public IEditMeasScanProperitesDialog GetEditMeasScanDialog() { throw Missing("EditMeasScanPropertiesDialog"); }

        public IThermalExpansionViewDialog GetThermalExpansionViewDialog() { throw Missing("ThermalExpansionViewDialog"); }

        public IMagnetoRestrictionViewDialog GetMagnetoRestrictionViewDialog() { return new MagnetoRestrictionViewDialog(DataContextProvider); }

        public IRawDilationViewDialog GetRawDilationViewDialog() { return new RawDilationViewDialog(DataContextProvider); }

        public IMergeViewDialog GetMergeViewDialog() { return new MergeViewDialog(DataContextProvider); }

        public IRenameViewDialog GetRenameViewDialog() { return new RenameViewDialog(DataContextProvider); }

        public ICalcNewCellConstantDialog GetCalcNewCellConstDialog() { throw Missing("CalcNewCellConstantDialog"); }

        public IBaselineTableVsTempDialog GetBaselineTableVsTempDialog() { return new BaselineTableVsTempDialog(DataContextProvider); }

        public IBaselineTableVsFieldDialog GetBaselineTableVsFieldDialog() { return new BaselineTableVsFieldDialog(DataContextProvider); }

        public IEditBaselineTableDialog GetEditBaselineTableDialog() { throw Missing("EditBaselineTableDialog"); }

        public IEditCellCalibrationDialog GetEditCellCalibrationDialog() { throw Missing("EditCellCalibrationDialog"); }

        public IEditProbeCalibrationDialog GetEditProbeCalibrationDialog() { throw Missing("EditProbeCalibrationDialog"); }

        public ISeqThermalExpansionMeasurementDialog GetSeqThermalExpansionMeasurentDialog() { throw Missing("SeqThermalExpansionMeasurementDialog"); }

        public ISeqMagnetostrictionMeasurementDialog GetSeqMagnetostrictionMeasurementDialog() { return new SeqMagnetostrictionMeasurementDialog(DataContextProvider); }

        public ISeqContinuousMeasurementDialog GetSeqContinuousMeasurementDialog() { return new SeqContinuousMeasurementDialog(DataContextProvider); }
    }
}
