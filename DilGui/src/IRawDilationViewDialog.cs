using System.Linq;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interface for the (dialog) main view for conversion of units to "Raw" uints
    /// 
    /// "Raw Dilation" in the DIL parlance means the output of the signal measurement capactiance B/f as the 
    /// original measured "dilation".  I.e. its the "Raw Dilation.".
    /// </summary>
    public interface IRawDilationViewDialog
    {
        /// <summary>
        /// Inherits function call from WindowsBase (WPF)
        /// </summary>
        /// <returns></returns>
        bool? ShowDialog();
        /// <summary>
        /// Null while open. False means the user cancelled, so the raw dilation input must not be
        /// processed.
        /// </summary>
        bool? DialogResult { get; set; }
    }
}
