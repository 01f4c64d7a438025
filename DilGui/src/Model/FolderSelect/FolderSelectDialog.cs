using System;
using System.Windows.Forms;

namespace DilGui.Model.FolderSelect
{
    /// <summary>
    /// Folder picker over the framework's folder browser, owned by the given window handle.
    /// FileName is the chosen folder.
    /// </summary>
    public class FolderSelectDialog
    {
        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; set; }

        public bool ShowDialog(IntPtr hWndOwner)
        {
            using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory })
            {
                if (dialog.ShowDialog(new WindowWrapper(hWndOwner)) != DialogResult.OK)
                {
                    return false;
                }
                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}
