using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DilGui.ViewModel;

namespace DilGui.View.RenameView
{
    /// <summary>
    /// Interaction logic for RenameViewDialog.xaml
    /// </summary>
    public partial class RenameViewDialog : Window, IRenameViewDialog
    {
        #region Constructors

        /// <summary>
        /// Shares the main window's view model, so bindings act on the same MainViewModel instance.
        /// </summary>
        public RenameViewDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();

            //re-setting the dialog's data context to that of the window it came from.
            this.DataContext = inDataContextProvider;
        }


        /// <summary>
        /// Empty handlers. If the XAML wires these events, removing them breaks the build.
        /// </summary>
        private void HandleActivated(object sender, EventArgs e)
        {
            //--no new behavior at this time
        }
        private void HandleClosing(object sender, EventArgs e)
        {
            //--no change to behavior at this time
        }
        #endregion

    }
}
