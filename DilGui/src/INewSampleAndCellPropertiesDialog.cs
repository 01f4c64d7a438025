using System.Linq;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interface for the (dialog) main view for the sample and cell properties view.
    /// 
    /// I.e., if the user goes to "New" "Sample and Cell Properties" in the main GUI,
    /// this is the GUI for this action (it pops up the dialog).
    /// </summary>
    public interface INewSampleAndCellPropertiesDialog
    {
        /// <summary>
        /// Inherits function call from WindowsBase (WPF)
        /// </summary>
        /// <returns></returns>
        bool? ShowDialog();

        /// <summary>
        /// Inherits proerty from WindowsBase (WPF).  Times when its useful to query this
        /// can arise when the user hits "cancel" or "close" the ShowDialog window.
        /// 
        /// If "DialogResult" is FALSE - the user pressed cancel.  Hence you should _not_
        /// process the input.
        /// </summary>
        bool? DialogResult { get; set; }
    }
}
