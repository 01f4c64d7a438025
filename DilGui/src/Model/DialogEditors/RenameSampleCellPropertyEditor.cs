/*
 * Backs a dialog that renames a sample cell. InitializeFromEdit must run first: it stores the
 * dialog handle, loads the sample cell properties for the path and shows the current name. Save
 * puts only the new name into the loaded container, validates it, and writes it back under the
 * container's own path before closing the dialog.
 */
using System;

namespace DilGui.Model.DialogEditors
{
    public class RenameSampleCellPropertyEditor : BaseDialogEditor
    {
        private SampleCellPropContainer _sampCellProp;
        private IRenameSampleCellPropertyDialog _dlgHandle;

        public RenameSampleCellPropertyEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;

            _sampCellProp = new SampleCellPropContainer();
        }

        public String OldName
        {
            get;
            private set;
        }

        public String NewName
        {
            get;
            set;
        }

        public void InitializeFromEdit(IRenameSampleCellPropertyDialog dlg, String sampleCellPath)
        {
            _dlgHandle = dlg;

            // Replaces the blank container from the constructor, so every other property is saved
            // back unchanged.
            _sampCellProp = _docCommunicator.GetSampleCellProperties(sampleCellPath);
            OldName = _sampCellProp.SampleName;

            // Starts empty; the old name is only shown, not prefilled for editing.
            NewName = "";
        }

        public void Save()
        {
            LoadDataIntoContainer();
            // If the error handler declines to continue, nothing is written and the dialog stays
            // open.
            var validationResult = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateSampleCellProperties(_sampCellProp));
            if (!validationResult)
                return;

            _docCommunicator.SetSampleCellProperties(_sampCellProp.Path, _sampCellProp);
            CloseDialog();
        }

        private void LoadDataIntoContainer()
        {
            _sampCellProp.SampleName = NewName;
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
    }
}
