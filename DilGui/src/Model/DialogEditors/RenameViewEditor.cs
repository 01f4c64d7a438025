/*
 * Backs a dialog that renames a view. InitializeFromEdit must be called before Save: the view
 * container is loaded there and is null until then. Save puts the new name into the loaded
 * container, validates it, writes it under the container's path and records the path returned by
 * the write in NewPath. It then closes the dialog.
 */
using System;

namespace DilGui.Model.DialogEditors
{
    public class RenameViewEditor : BaseDialogEditor
    {        
        private IRenameViewDialog _dlgHandle;
        private BaseViewContainer _viewCont;        

        public RenameViewEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;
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

        public String OldPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays "" until Save succeeds, then holds the path returned for the renamed view, so
        /// callers can tell a completed rename and locate the view.
        /// </summary>
        public String NewPath
        {
            get;
            private set;
        }

        public void InitializeFromEdit(IRenameViewDialog dlg, String viewPath)
        {
            _dlgHandle = dlg;

            OldPath = viewPath;
            NewPath = "";

            // Every other view setting in the loaded container is written back unchanged when
            // saving.
            _viewCont = _docCommunicator.GetViewProperties(viewPath);
            OldName = _viewCont.ViewName;            

            NewName = "";
        }

        public void Save()
        {
            LoadDataIntoContainer();
            var validationResult = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateViewProperties(_viewCont));
            if (!validationResult)
                return;

            NewPath = _docCommunicator.SetViewProperties(_viewCont.Path, _viewCont);
            CloseDialog();
        }

        private void LoadDataIntoContainer()
        {
            _viewCont.ViewName = NewName;            
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;            
        }
    }
}
