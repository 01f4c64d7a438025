using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DilGui.ViewModel;

namespace DilGui.View.BaselineTables
{
    /// <summary>
    /// Interaction logic for BaselineTableVsFieldDialog.xaml
    /// </summary>
    public partial class BaselineTableVsFieldDialog : Window, IBaselineTableVsFieldDialog
    {
        #region Constructors
        /// <summary>
        /// Shares the main window's view model, so bindings here read and write the same
        /// MainViewModel instance the main window uses.
        /// </summary>
        public BaselineTableVsFieldDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();

            //re-setting the dialog's data context to that of the window it came from.
            this.DataContext = inDataContextProvider;
        }

        /// <summary>
        /// Empty handlers. If the XAML wires these events, removing or renaming them breaks the
        /// build.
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

        #region Dialog Boxes [about button, alert boxes,etc]
        
        #endregion

        #region Window Dismissal [X button and cancel button]
        
        #endregion

        #region Cell Tables [checkbox, uploading data to coeff region 1 and region 2]
        
        #endregion

        #region Other [file manipulation]
        
        #endregion
    }
}
