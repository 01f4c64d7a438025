using System.Linq;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interface for the (dialog) main view for renaming a view
    /// 
    /// (Note - when views are re-named they are actually copies with new names, so the
    /// use of the term "rename" could be a little confusing.)
    /// </summary>
    public interface IRenameViewDialog
    {
        /// <summary>
        /// Inherits function call from WindowsBase (WPF)
        /// </summary>
        /// <returns></returns>
        bool? ShowDialog();
        /// <summary>
        /// Only act on true. Since a rename produces a copy, acting on a cancelled dialog would
        /// still create a new view.
        /// </summary>
        bool? DialogResult { get; set; }
    }
}
