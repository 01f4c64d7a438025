using System.Linq;
using System.Windows;

namespace DilGui.View.Sequences
{
    /// <summary>
    /// Interface for the (dialog) main view for Thermal Expansion Measurement Sequencing commands
    /// </summary>
    public interface ISeqThermalExpansionMeasurementDialog
    {
        /// <summary>
        /// Inherits function call from WindowsBase (WPF)
        /// </summary>
        /// <returns></returns>
        bool? ShowDialog();
        /// <summary>
        /// Save the sequence command only when this is true. False or null means the user
        /// cancelled.
        /// </summary>
        bool? DialogResult { get; set; }
    }
}
