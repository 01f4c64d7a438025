/*
 * Prepares and starts a continuous measurement from default parameters. InitializeFromDefault
 * stores the dialog handle, replaces the base container with the defaults and copies name,
 * comment, action, settle time and acquisition mode into the bound properties. Run loads them
 * back, validates, then starts the scan. Each step goes through the error handler, and the dialog
 * closes only if both the validation and the start succeed.
 */
using DilGui.Model.DialogEditors;

namespace DilGui.Model
{
    public class RunContinuousMeasurementEditor : BaseContinuousMeasurementEditor
    {
        private IRunContinuousMeasurementDialog _dlgHandle;

        public RunContinuousMeasurementEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
            : base(inputDocCommunicator, inputMsgBox, inputErrMsgHandler)
        {
        }

        public void InitializeFromDefault(IRunContinuousMeasurementDialog dlg)
        {
            _dlgHandle = dlg;

            _contMeasContainer = _docCommunicator.GetDefaultContinuousScanParams();
            Name = _contMeasContainer.Name;
            Comment = _contMeasContainer.Comment;
            MeasAction = _contMeasContainer.ControlMode;
            // Turns the action into the two radio-button flags. For any value other than Stop or
            // Start, both flags keep their current values.
            switch (MeasAction)
            {
                case DataContainers.MeasureAction.Stop:
                    IsStopSelected = true;
                    IsStartSelected = false;
                    break;
                case DataContainers.MeasureAction.Start:
                    IsStopSelected = false;
                    IsStartSelected = true;
                    break;
            }
            SettleTime = _contMeasContainer.SettleTime;
            AcqMode = _contMeasContainer.Mode;
        }

        public void Run()
        {
            LoadDataIntoContainer();
            var validationSuccess = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateContinuousScanParams(_contMeasContainer));
            if (!validationSuccess)
                return;

            // Starting is a second gate: a failure reported here also returns with the dialog
            // open, after validation has already passed.
            var runSuccess = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.StartContinuousScan(_contMeasContainer));
            if (!runSuccess)
                return;

            CloseDialog();
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
    }
}
