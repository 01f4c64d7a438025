/*
 * Backs a dialog that edits a measurement scan's name and comment. InitializeFromEdit must run
 * first: it stores the dialog handle and loads the region properties by path.
 * SaveMeasScanProperties copies the two fields into that container, validates it, writes it back
 * under its path and closes the dialog only when the error handler allows it.
 */
using System;

namespace DilGui.Model
{
    public class EditMeasScanPropertiesDialogEditor : BaseDialogEditor
    {
        private MeasurementRegionContainer _measRegionCont;
        private IEditMeasScanProperitesDialog _dlgHandle;

        public EditMeasScanPropertiesDialogEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;

            _measRegionCont = new MeasurementRegionContainer();
        }

        public String Name
        {
            get;
            set;
        }

        public String Comment
        {
            get;
            set;
        }

        public void InitializeFromEdit(IEditMeasScanProperitesDialog dlg, String measScanPath)
        {
            _dlgHandle = dlg;
            // Replaces the blank container from the constructor. Timestamps, type and other region
            // data are loaded here and saved back untouched.
            _measRegionCont = _docCommunicator.GetMeasurementRegionProperties(measScanPath);

            Name = _measRegionCont.MeasurementRegionName;
            Comment = _measRegionCont.Comments;
        }

        public void SaveMeasScanProperties()
        {
            LoadDataIntoContainer();
            var validationSuccess = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateMeasurementRegionProperties(_measRegionCont));
            if (!validationSuccess)
                return;

            // Writes to the container's own path, unlike defining a new region, which passes null.
            _docCommunicator.SetMeasurementRegionProperties(_measRegionCont.Path, _measRegionCont);
            CloseDialog();
        }

        private void LoadDataIntoContainer()
        {
            _measRegionCont.MeasurementRegionName = Name;
            _measRegionCont.Comments = Comment;            
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
    }
}
