/*
 * Builds the application's dialogs, making a new instance on every call so no dialog object is
 * reused. Every factory except the wizard one reads DataContextProvider at the moment it is called
 * and passes that main view model to the dialog's constructor, so the property must be set before
 * any of those dialogs is requested. The wizard instead takes its view model as an argument, so
 * each wizard can be given its own state. The factories return interfaces, so callers never handle
 * the concrete view classes.
 */
using DilGui.ViewModel.WizardViewModels;
using DilGui.View.BaselineTables;
using DilGui.View.Calibrations;
using DilGui.View.Measurements;
using DilGui.View.RenameSampleCellProperty;
using DilGui.View.RenameView;
using DilGui.View.Sequences;
using DilGui.View.Wizard;

namespace DilGui
{
    /// <summary>
    /// Creates each dialog with the main view model as its data context (the wizard with its own
    /// view model).
    /// </summary>
    public class DialogProvider : IDialogProvider
    {
        /// <summary>
        /// Read again on every factory call below, so assigning a different view model affects only
        /// dialogs created afterwards; dialogs already created keep the one they were given.
        /// </summary>
        public MainViewModel DataContextProvider { get; set; }

        /// <summary>
        /// The only factory that does not read DataContextProvider: the caller's wizViewModel goes
        /// to the dialog instead, so this call does not depend on the property being set.
        /// </summary>
        public IWizardDialog GetWizardDialog(WizardViewModel wizViewModel)
        {
            return new WizardDialog(wizViewModel);
        }

        public INewSampleAndCellPropertiesDialog GetNewSampleAndCellPropertiesDialog()
        {
            return new NewSampleAndCellPropertiesDialog(DataContextProvider);
        }

        public IRenameSampleCellPropertyDialog GetRenameSampleCellPropertyDialog()
        {
            return new RenameSampleCellPropertyDialog(DataContextProvider);
        }

        public IRunThermalExpansionMeasurementDialog GetThermalExpansionMeasurementDialog()
        {
            return new RunThermalExpansionMeasurementDialog(DataContextProvider);
        }

        public IRunMagnetostrictionMeasurementDialog GetMagnetostrictionMeasurementDialog()
        {
            return new RunMagnetostrictionMeasurementDialog(DataContextProvider);
        }

        public IRunContinuousMeasurementDialog GetContinuousMeasurementDialog()
        {
            return new RunContinuousMeasurementDialog(DataContextProvider);
        }

        public IDefineNewRangeDialog GetDefineNewRangeDialog()
        {
            return new DefineNewRangeDialog(DataContextProvider);
        }

        public IEditMeasScanProperitesDialog GetEditMeasScanDialog()
        {
            return new EditMeasScanPropertiesDialog(DataContextProvider);
        }

        public IThermalExpansionViewDialog GetThermalExpansionViewDialog()
        {
            return new ThermalExpansionViewDialog(DataContextProvider);
        }

        public IMagnetoRestrictionViewDialog GetMagnetoRestrictionViewDialog()
        {
            return new MagnetoRestrictionViewDialog(DataContextProvider);
        }

        public IRawDilationViewDialog GetRawDilationViewDialog()
        {
            return new RawDilationViewDialog(DataContextProvider);
        }

        public IMergeViewDialog GetMergeViewDialog()
        {
            return new MergeViewDialog(DataContextProvider);
        }

        public IRenameViewDialog GetRenameViewDialog()
        {
            return new RenameViewDialog(DataContextProvider);
        }

        public ICalcNewCellConstantDialog GetCalcNewCellConstDialog()
        {
            return new CalcNewCellConstantDialog(DataContextProvider);
        }

        /// <summary>
        /// The temperature and field baseline tables get separate dialog types and separate
        /// factories, although both are built over the same main view model.
        /// </summary>
        public IBaselineTableVsTempDialog GetBaselineTableVsTempDialog()
        {
            return new BaselineTableVsTempDialog(DataContextProvider);
        }

        public IBaselineTableVsFieldDialog GetBaselineTableVsFieldDialog()
        {
            return new BaselineTableVsFieldDialog(DataContextProvider);
        }

        public IEditBaselineTableDialog GetEditBaselineTableDialog()
        {
            return new EditBaselineTableDialog(DataContextProvider);
        }

        public IEditCellCalibrationDialog GetEditCellCalibrationDialog()
        {
            return new EditCellCalibrationDialog(DataContextProvider);
        }

        public IEditProbeCalibrationDialog GetEditProbeCalibrationDialog()
        {
            return new EditProbeCalibrationDialog(DataContextProvider);
        }

        /// <summary>
        /// The three sequence dialogs match the three run dialogs above, one each for thermal
        /// expansion, magnetostriction and continuous measurement, and each is again built over the
        /// main view model.
        /// </summary>
        public ISeqThermalExpansionMeasurementDialog GetSeqThermalExpansionMeasurentDialog()
        {
            return new SeqThermalExpansionMeasurementDialog(DataContextProvider);
        }

        public ISeqMagnetostrictionMeasurementDialog GetSeqMagnetostrictionMeasurementDialog()
        {
            return new SeqMagnetostrictionMeasurementDialog(DataContextProvider);
        }

        public ISeqContinuousMeasurementDialog GetSeqContinuousMeasurementDialog()
        {
            return new SeqContinuousMeasurementDialog(DataContextProvider);
        }
    }
}
