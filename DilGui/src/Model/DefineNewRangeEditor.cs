/*
 * Backs a dialog that defines a new user measurement region from a name, comment and start/end
 * timestamps. InitializeFromDefault must be called first, because it stores the dialog handle that
 * closing relies on. DefineNewRange copies the fields into the container created in the
 * constructor, passes the validation result through the error handler, and only on success stores
 * the region and closes the dialog by setting DialogResult to true.
 */
using System;

namespace DilGui.Model
{
    public class DefineNewRangeEditor : BaseDialogEditor
    {
        private MeasurementRegionContainer _measRegionCont;
        private IDefineNewRangeDialog _dlgHandle;

        public DefineNewRangeEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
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

        public Double StartTimestamp
        {
            get;
            set;
        }

        public Double EndTimestamp
        {
            get;
            set;
        }

        /// <summary>
        /// Resets every input to empty or zero, so each opening of the dialog starts blank.
        /// </summary>
        public void InitializeFromDefault(IDefineNewRangeDialog dlg)
        {
            _dlgHandle = dlg;
            
            Name = "";
            Comment = "";
            StartTimestamp = 0;
            EndTimestamp = 0;
        }

        public void DefineNewRange()
        {
            LoadDataIntoContainer();
            // When the error handler reports that the action should not continue, the method
            // returns with the dialog still open, so the user can correct the input.
            var validationSuccess = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateMeasurementRegionProperties(_measRegionCont));
            if (!validationSuccess)
                return;

            // A null path is passed because the region does not yet exist; the container's Path is
            // also set to null in LoadDataIntoContainer.
            _docCommunicator.SetMeasurementRegionProperties(null,_measRegionCont);
            CloseDialog();
        }

        private void LoadDataIntoContainer()
        {
            _measRegionCont.MeasurementRegionName = Name;
            _measRegionCont.Comments = Comment;
            _measRegionCont.StartTimestamp = StartTimestamp;
            _measRegionCont.EndTimestamp = EndTimestamp;
            // Regions made here are always marked continuous and user-defined, whatever the
            // inputs.
            _measRegionCont.MeasRegionType = MeasurementRegionContainer.RegionType.continuous;
            _measRegionCont.IsUserRegion = true;
            _measRegionCont.Path = null;
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
    }
}
