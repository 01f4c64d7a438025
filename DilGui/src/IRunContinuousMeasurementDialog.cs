using System.Linq;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interface for the (dialog) main view for the continuous measurement sweep experiment edit/run GUI.
    /// 
    /// I.e., if the user goes to "Measurement" "Run Continuous Measurement (subLTG)" in the main GUI,
    /// this is the GUI for this action (it pops up the dialog).
    /// </summary>
    public interface IRunContinuousMeasurementDialog
    {
        /// <summary>
        /// Inherits function call from WindowsBase (WPF)
        /// </summary>
        /// <returns></returns>
        bool? ShowDialog();
        /// <summary>
        /// ShowDialog returns this same value. Start the continuous run only when it is true, not
        /// on false or null.
        /// </summary>
        bool? DialogResult { get; set; }
    }
}
