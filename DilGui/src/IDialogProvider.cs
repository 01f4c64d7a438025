/*
 * Factory contract through which code obtains each modal dialog as an interface rather than as a
 * concrete window type. DataContextProvider carries the main view model; the main window assigns
 * it after handing the provider to the model, but before the model is initialized. Every getter
 * except GetWizardDialog takes no arguments.
 */
using DilGui.ViewModel.WizardViewModels;
using DilGui.View.Sequences;

namespace DilGui
{
    public interface IDialogProvider
    {
        MainViewModel DataContextProvider { get; set; }

        /// <summary>
        /// The only getter that takes an argument: the wizard view model the dialog is built
        /// around.
        /// </summary>
        IWizardDialog GetWizardDialog(WizardViewModel wizViewModel);

        INewSampleAndCellPropertiesDialog GetNewSampleAndCellPropertiesDialog();

        IRenameSampleCellPropertyDialog GetRenameSampleCellPropertyDialog();

        IRunThermalExpansionMeasurementDialog GetThermalExpansionMeasurementDialog();

        IRunMagnetostrictionMeasurementDialog GetMagnetostrictionMeasurementDialog();

        IRunContinuousMeasurementDialog GetContinuousMeasurementDialog();

        IDefineNewRangeDialog GetDefineNewRangeDialog();

        IEditMeasScanProperitesDialog GetEditMeasScanDialog();

        IThermalExpansionViewDialog GetThermalExpansionViewDialog();

        IMagnetoRestrictionViewDialog GetMagnetoRestrictionViewDialog();

        IRawDilationViewDialog GetRawDilationViewDialog();

        IMergeViewDialog GetMergeViewDialog();

        IRenameViewDialog GetRenameViewDialog();

        ICalcNewCellConstantDialog GetCalcNewCellConstDialog();

        IBaselineTableVsTempDialog GetBaselineTableVsTempDialog();

        IBaselineTableVsFieldDialog GetBaselineTableVsFieldDialog();

        IEditBaselineTableDialog GetEditBaselineTableDialog();

        IEditCellCalibrationDialog GetEditCellCalibrationDialog();

        IEditProbeCalibrationDialog GetEditProbeCalibrationDialog();

        ISeqThermalExpansionMeasurementDialog GetSeqThermalExpansionMeasurentDialog();

        ISeqMagnetostrictionMeasurementDialog GetSeqMagnetostrictionMeasurementDialog();

        ISeqContinuousMeasurementDialog GetSeqContinuousMeasurementDialog();
    }
}
