/*
 * Editor for running a magnetostriction scan directly. InitializeFromDefault fills the editor from
 * the default field scan parameters. Run copies the edits back, validates them, starts the scan
 * and closes the dialog.
 */
using DilatometerOptionController;
using DilGui.Model.DataContainers;

namespace DilGui.Model
{
	public class RunMagnetostrictionMeasurementEditor : DialogEditors.BaseMagnetostrictionMeasurementEditor
	{
		private IRunMagnetostrictionMeasurementDialog _dlgHandle;

        public RunMagnetostrictionMeasurementEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler) :
			base(inputDocCommunicator, inputMsgBox, inputErrMsgHandler)
		{			
		}

		public void InitializeFromDefault(IRunMagnetostrictionMeasurementDialog dlg)
		{
			_dlgHandle = dlg;

			// Replaces the constructor's empty container with the defaults, which Run later edits
			// and sends.
			_fieldScanContainer = _docCommunicator.GetDefaultScanHParams();
			this.Name = _fieldScanContainer.Name;
			this.Comment = _fieldScanContainer.Comment;

			this.StartField = _fieldScanContainer.FieldStart;
			this.EndField = _fieldScanContainer.FieldFinal;
			this.FieldRate = _fieldScanContainer.FieldRate;
			this.SettleTime = _fieldScanContainer.SettleTime;
			this.AcqMode = _fieldScanContainer.Mode;
			this.FieldApproachMode = _fieldScanContainer.FieldApproachMode;
			this.MagnetDriveMode = _fieldScanContainer.MagnetDriveMode;
		}

		public void Run()
		{
			// Two checks run in order: the scan starts only if validation passed, and the dialog
			// closes only if the start was accepted. Any failure returns early and leaves the
			// dialog open.
			LoadDataIntoContainer();

			bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateScanHParams(_fieldScanContainer));
			if (success == false) return;

			success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.StartScanH(_fieldScanContainer));
			if (success == false) return;

			CloseDialog();
		}

		private void CloseDialog()
		{
			_dlgHandle.DialogResult = true;
		}
	}
}
