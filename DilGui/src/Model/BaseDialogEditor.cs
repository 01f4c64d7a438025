/*
 * Abstract root of the dialog editors. It holds the document communicator, message box and error
 * handler that each subclass constructor assigns, and raises PropertyChanged for the calling
 * member's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DilGui.Model
{
    public abstract class BaseDialogEditor : INotifyPropertyChanged
    {
        protected DocCommunicator _docCommunicator;
        protected IMsgBox _msgBox;
        protected IErrMsgHandler _errMsgHandler;

        #region Interface Implemenation
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([CallerMemberName] string caller = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }
        #endregion
    }
}
