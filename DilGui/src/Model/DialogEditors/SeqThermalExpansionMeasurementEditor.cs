/*
 * Editor for a thermal expansion step in a sequence. Initialize fills the editor from a given
 * temperature scan container and makes that container the write target. SaveSeqCommand copies the
 * edits back and validates them, and the dialog closes only when validation succeeds.
 */
using DilatometerOptionController;
using DilGui.Model.DataContainers;
using DilGui.View.Sequences;

namespace DilGui.Model.DialogEditors
{
    public class SeqThermalExpansionMeasurementEditor : BaseThermExpansionMeasurementEditor
	{
		private ISeqThermalExpansionMeasurementDialog _dlgHandle;

		public SeqThermalExpansionMeasurementEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler) :
            base(inputDocCommunicator, inputMsgBox, inputErrMsgHandler)
		{			
		}

		public void Initialize(ISeqThermalExpansionMeasurementDialog dlg, TemperatureScanContainer inTempScanContainer)
		{
			_dlgHandle = dlg;
			// Replaces the constructor's empty container, so GetTemperatureScanParameters returns
			// the caller's container with the edits applied.
			_tempScanContainer = inTempScanContainer;
			this.Name = inTempScanContainer.Name;
			this.Comment = inTempScanContainer.Comment;

			this.StartTemperature = inTempScanContainer.TempStart;
			this.EndTemperature = inTempScanContainer.TempFinal;
			this.TemperatureRate = inTempScanContainer.TempRate;
			this.SettleTime = inTempScanContainer.SettleTime;
			this.AcqMode = inTempScanContainer.Mode;
			this.TempApproachMode = inTempScanContainer.TempMode;
		}

		public void SaveSeqCommand()
		{
			LoadDataIntoContainer();

			bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateScanTParams(_tempScanContainer));

			// On failure the dialog stays open, so the user can correct the values.
			if (success == false) return;
			
			CloseDialog();
		}

        public TemperatureScanContainer GetTemperatureScanParameters()
        {
            return _tempScanContainer;
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
    }
}
