/*
 * Backs a dialog that edits a stored cell calibration. InitializeFromEdit must run first: it
 * stores the dialog handle, loads the container for the given path and copies its values into the
 * bound properties. SaveCellCalibration writes the three editable values back and submits the
 * container. It closes the dialog only when the error handler lets it continue.
 */
using System;
using DilGui.Model.DataContainers;

namespace DilGui.Model.DialogEditors
{
    public class EditCellCalibrationEditor : BaseDialogEditor
    {
        private CellCalibrationContainer _cellCalCont;
        private IEditCellCalibrationDialog _dlgHandle;

        public EditCellCalibrationEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;

            _cellCalCont = new CellCalibrationContainer();
        }

        /// <summary>
        /// Shown but not editable. The serial number is kept from the loaded container and never
        /// copied back.
        /// </summary>
        public String CellSerialNumber
        {
            get;
            private set;
        }

        public Double CellCapacitance
        {
            get;
            set;
        }

        public Double CellConstant
        {
            get;
            set;
        }

        public String ThermometerTablePath
        {
            get;
            set;
        }

        public void InitializeFromEdit(IEditCellCalibrationDialog dlg, String cellCalPath)
        {
            _dlgHandle = dlg;
            // Replaces the empty container from the constructor, so fields that are not edited
            // here (serial number, date, current flag) keep their loaded values when saved.
            _cellCalCont = _docCommunicator.GetCellCalibration(cellCalPath);

            CellConstant = _cellCalCont.CellConstant;
            CellSerialNumber = _cellCalCont.SerialNumber;
            CellCapacitance = _cellCalCont.CellCapacitance;
            ThermometerTablePath = _cellCalCont.ThermTablePath;
        }

        public void SaveCellCalibration()
        {
            LoadDataIntoContainer();
            // There is no separate validation step: the result of SetCellCalibration goes straight
            // to the error handler, which decides whether to close.
            var validationSuccess = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.SetCellCalibration(_cellCalCont));
            if (!validationSuccess)
                return;

            CloseDialog();
        }

        private void LoadDataIntoContainer()
        {
            _cellCalCont.CellConstant = CellConstant;
            _cellCalCont.CellCapacitance = CellCapacitance;
            _cellCalCont.ThermTablePath = ThermometerTablePath;
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
    }
}
