/*
 * Editor for a continuous measurement step in a sequence. Initialize copies a given container's
 * values into the editor and adopts that container as the write target. SaveSeqCommand writes the
 * edits back and validates them without starting anything, then closes the dialog only on success.
 */
using DilatometerOptionController;
using DilGui.Model.DataContainers;
using DilGui.View.Sequences;

namespace DilGui.Model.DialogEditors
{
	public class SeqContinuousMeasurementEditor : BaseContinuousMeasurementEditor
	{
		private ISeqContinuousMeasurementDialog _dlgHandle;

		public SeqContinuousMeasurementEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler) : base(inputDocCommunicator, inputMsgBox, inputErrMsgHandler)
		{
		}

		public void Initialize(ISeqContinuousMeasurementDialog dlg, ContinuousMeasurementScanContainer inContMeasContainer)
		{
			_dlgHandle = dlg;
			_contMeasContainer = inContMeasContainer;

			this.Name = inContMeasContainer.Name;
			this.Comment = inContMeasContainer.Comment;

			this.MeasAction = inContMeasContainer.ControlMode;
			// Setting a flag to false never changes MeasAction, so each case keeps the value just
			// read. Actions other than Start and Stop leave both flags at their current values.
			switch (this.MeasAction)
			{
				case MeasureAction.Stop:
					{
						this.IsStopSelected = true;
						this.IsStartSelected = false;
						break;
					}
				case MeasureAction.Start:
					{
						this.IsStopSelected = false;
						this.IsStartSelected = true;
						break;
					}
			}

			this.SettleTime = inContMeasContainer.SettleTime;
			this.AcqMode = inContMeasContainer.Mode;
		}

		public void SaveSeqCommand()
		{
			LoadDataIntoContainer();

			bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateContinuousScanParams(_contMeasContainer));
			
			if (success == false) return;
			
			CloseDialog();
		}

		/// <summary>
		/// Returns the container the editor writes into, for the caller to read after the dialog
		/// closes.
		/// </summary>
		public ContinuousMeasurementScanContainer GetContinuousMeasScanParameters()
		{
			return _contMeasContainer;
		}

		private void CloseDialog()
		{
			_dlgHandle.DialogResult = true;
		}
	}
}
