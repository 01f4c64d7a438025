using System.Linq;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interface for the (dialog) main view for renaming a (SampleCellPropContainer) sample and cell
    /// properties object
    /// </summary>
    public interface IRenameSampleCellPropertyDialog
    {
        /// <summary>
        /// Inherits function call from WindowsBase (WPF)
        /// </summary>
        /// <returns></returns>
        bool? ShowDialog();
        /// <summary>
        /// Check for true before applying the new name. Cancel or close leaves this false or null.
        /// </summary>
        bool? DialogResult { get; set; }
    }
}
