using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DilGui.ViewModel;

namespace DilGui.View.RenameSampleCellProperty
{
    /// <summary>
    /// Interaction logic for RenameSampleCellPropertyDialog.xaml
    /// </summary>
    public partial class RenameSampleCellPropertyDialog : Window, IRenameSampleCellPropertyDialog
    {
        #region Constructors

        /// <summary>
        /// Shares the main window's view model, so the rename acts on the same MainViewModel data
        /// the main screen shows.
        /// </summary>
        public RenameSampleCellPropertyDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();

            //setting the DataContext of this dialog to that of the window it came from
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
