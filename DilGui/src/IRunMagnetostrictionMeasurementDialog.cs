using System.Linq;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interface for the (dialog) main view for magnetostriction measurement sweep experiment edit/run GUI.
    /// 
    /// I.e., if the user goes to "Measurements" "Run Magnetostriction Measurement" in the main GUI,
    /// this is the GUI for this action (it pops up the dialog).
    /// </summary>
    public interface IRunMagnetostrictionMeasurementDialog
    {
        /// <summary>
        /// Inherits function call from WindowsBase (WPF)
        /// </summary>
        /// <returns></returns>
        bool? ShowDialog();
        /// <summary>
        /// ShowDialog returns this same value. Start the magnetostriction run only when it is true,
        /// not on false or null.
        /// </summary>
        bool? DialogResult { get; set; }
    }
}
