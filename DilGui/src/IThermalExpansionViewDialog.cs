using System.Linq;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interface for the (dialog) main view for thermal expansion (graph) views.
    /// 
    /// I.e., if the user "in the project tree" gets options for a selected view and selects
    /// "Go Get Data" its in the dialog with this interface that they get that data.
    /// </summary>
    public interface IThermalExpansionViewDialog
    {
        /// <summary>
        /// Inherits ShowDIalog from WPF interface - pops up a dialog.
        /// </summary>
        /// <returns></returns>
        bool? ShowDialog();
        /// <summary>
        /// Only a true result means the user confirmed. Cancel or closing the window gives false,
        /// and the view settings must then stay unchanged.
        /// </summary>
        bool? DialogResult { get; set; }
    }
}
