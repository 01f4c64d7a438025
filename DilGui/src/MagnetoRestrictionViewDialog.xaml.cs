/*
 * Modal WPF window whose XAML bindings read from the MainViewModel handed to its constructor.
 * Callers open and close it only through IMagnetoRestrictionViewDialog, whose explicit members
 * forward to the Window's own.
 */
using System;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interaction logic for MagnetoRestrictionViewDialog.xaml
    /// </summary>
    public partial class MagnetoRestrictionViewDialog : Window, IMagnetoRestrictionViewDialog
    {
        public MagnetoRestrictionViewDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }

        private void HandleActivated(object sender, EventArgs e)
        {
        }

        private void HandleClosing(object sender, EventArgs e)
        {
        }

        Nullable<bool> IMagnetoRestrictionViewDialog.ShowDialog()
        {
            return this.ShowDialog();
        }

        Nullable<bool> IMagnetoRestrictionViewDialog.DialogResult
        {
            // Setting a value on a window opened with ShowDialog closes it and makes ShowDialog
            // return that value.
            set { this.DialogResult = value; }
            get { return this.DialogResult; }
        }
    }
}
