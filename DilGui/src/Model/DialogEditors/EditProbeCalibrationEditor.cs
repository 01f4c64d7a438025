/*
 * Model for editing a probe calibration. InitializeFromEdit loads the calibration by path and
 * stores the dialog. SaveProbeCalibration then writes back the edited capacitance, and closes the
 * dialog only if the error handler reports success.
 */
using DilGui.Model.DataContainers;

namespace DilGui.Model.DialogEditors
{
	public class EditProbeCalibrationEditor : BaseDialogEditor
    {
		#region Variables
		private ProbeCalibrationContainer _probeCalCont;
        private IEditProbeCalibrationDialog _dlgHandle;
		#endregion

		#region Constructor
		public EditProbeCalibrationEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            //Store pointers to injected objects
            _docCommunicator = inputDocCommunicator;
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;

            _probeCalCont = new ProbeCalibrationContainer();
        }
        #endregion

        #region Properties
        public string ProbeSerialNumber { get; private set; }
        public double ProbeCapacitance { get; set; }
		#endregion

		#region Methods and functions
        /// <summary>
        /// Must be called before SaveProbeCalibration, because it sets the dialog handle that
        /// CloseDialog uses and replaces the constructor's empty container.
        /// </summary>
        public void InitializeFromEdit(IEditProbeCalibrationDialog dlg, string probeCalPath)
        {
            _dlgHandle = dlg;
			
			_probeCalCont = _docCommunicator.GetProbeCalibration(probeCalPath);
            ProbeSerialNumber = _probeCalCont.SerialNumber;
            ProbeCapacitance = _probeCalCont.ProbeCapacitance;
        }

        public void SaveProbeCalibration()
        {
            LoadDataIntoContainer();

            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.SetProbeCalibration(_probeCalCont));
            if (success==false) return;

            CloseDialog();
        }

        /// <summary>
        /// Only the capacitance is editable; the serial number and the other loaded fields go back
        /// exactly as they were read.
        /// </summary>
        private void LoadDataIntoContainer()
        {
            _probeCalCont.ProbeCapacitance = this.ProbeCapacitance;
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
        #endregion
    }
}
