using System.Linq;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interface for the (dialog) main view for merging views.
    /// 
    /// "Merge" views means to take a list of views that have the same underlying meas. scan, and simply
    /// put their data in a new unified graphable data set.  This includes re-indexing them so there are
    /// no "reset" points in their data - in Fortran-speak we say we "glue" two or more views together.
    /// 
    /// </summary>
    public interface IMergeViewDialog
    {
        /// <summary>
        /// Inherits function call from WindowsBase (WPF)
        /// </summary>
        /// <returns></returns>
        bool? ShowDialog();
        /// <summary>
        /// In WPF this is null while the dialog is open and true or false after it closes. Setting
        /// it closes a window shown with ShowDialog.
        /// </summary>
        bool? DialogResult { get; set; }
    }
}
