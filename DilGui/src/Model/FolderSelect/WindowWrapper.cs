/*
 * Wraps a raw window handle in the Windows Forms IWin32Window interface so that the handle can be
 * passed wherever an owner of that interface type is required.
 */
using System;
using System.Windows.Forms;

namespace DilGui.Model.FolderSelect
{
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}
