/*
 * Editor for a magnetostriction step in a sequence. It reuses the run editor's field settings, but
 * instead of starting a scan, Initialize loads values from a given container. SaveSeqCommand only
 * validates the edited values and closes the dialog on success.
 */
using DilatometerOptionController;
using DilGui.Model.DataContainers;
using DilGui.View.Sequences;

namespace DilGui.Model.DialogEditors
{
    public class SeqMagnetostrictionMeasurementEditor : RunMagnetostrictionMeasurementEditor
	{
		/// <summary>
		/// Kept apart from the base class's private dialog handle; Initialize and CloseDialog in
		/// this class use only this one.
		/// </summary>
		private ISeqMagnetostrictionMeasurementDialog _dlgHandle;

        public SeqMagnetostrictionMeasurementEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler) :
			base(inputDocCommunicator, inputMsgBox, inputErrMsgHandler)
		{						
		}

		public void Initialize(ISeqMagnetostrictionMeasurementDialog dlg, FieldScanContainer inFieldScanContainer)
		{
			_dlgHandle = dlg;
			// The given container becomes the write target, so LoadDataIntoContainer writes the
			// edits into it and GetFieldScanParameters returns it.
			_fieldScanContainer = inFieldScanContainer;
			this.Name = inFieldScanContainer.Name;
			this.Comment = inFieldScanContainer.Comment;

			this.StartField = inFieldScanContainer.FieldStart;
			this.EndField = inFieldScanContainer.FieldFinal;
			this.FieldRate = inFieldScanContainer.FieldRate;
			this.SettleTime = inFieldScanContainer.SettleTime;
			this.AcqMode = inFieldScanContainer.Mode;
			this.FieldApproachMode = inFieldScanContainer.FieldApproachMode;
			this.MagnetDriveMode = inFieldScanContainer.MagnetDriveMode;			
		}

		public void SaveSeqCommand()
		{
			LoadDataIntoContainer();

			bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateScanHParams(_fieldScanContainer));

			if (success == false) return;
			
			CloseDialog();
		}

        public FieldScanContainer GetFieldScanParameters()
        {
            return _fieldScanContainer;
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
    }
}
