/*
 * Runs a thermal expansion temperature scan from a dialog. InitializeFromDefault must run first:
 * it stores the dialog and copies the default scan parameters into the editor's properties. Run
 * writes them back, validates them and starts the scan. It closes the dialog only when both
 * validation and start succeed.
 */
using DilGui.Model.DialogEditors;

namespace DilGui.Model
{
    public class RunThermalExpansionMeasurementEditor : BaseThermExpansionMeasurementEditor
    {
        private IRunThermalExpansionMeasurementDialog _dlgHandle;

        public RunThermalExpansionMeasurementEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
            : base(inputDocCommunicator, inputMsgBox, inputErrMsgHandler)
        {
            // Nothing Here
        }

        public void InitializeFromDefault(IRunThermalExpansionMeasurementDialog dlg)
        {
            _dlgHandle = dlg;

            // The default parameters object becomes the container that Run later fills and sends.
            _tempScanContainer = _docCommunicator.GetDefaultScanTParams();
            Name = _tempScanContainer.Name;
            Comment = _tempScanContainer.Comment;
            StartTemperature = _tempScanContainer.TempStart;
            EndTemperature = _tempScanContainer.TempFinal;
            TemperatureRate = _tempScanContainer.TempRate;
            SettleTime = _tempScanContainer.SettleTime;
            AcqMode = _tempScanContainer.Mode;
            TempApproachMode = _tempScanContainer.TempMode;
        }

        public void Run()
        {
            // Editor values are copied into _tempScanContainer before validation, so user edits
            // are what gets checked.
            LoadDataIntoContainer();

            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateScanTParams(_tempScanContainer));
            if (success == false)
            {
                return;
            }

            // A failed start leaves the dialog open for correction, just like a failed validation.
            success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.StartScanT(_tempScanContainer));
            if (success == false)
            {
                return;
            }

            CloseDialog();
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;  // Async function has completed, ok to close the dialog now.
        }
    }
}
