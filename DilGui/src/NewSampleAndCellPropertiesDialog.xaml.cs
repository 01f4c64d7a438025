/*
 * Modal WPF window whose XAML binds to the MainViewModel passed in. Callers show it and read or
 * set its result only through INewSampleAndCellPropertiesDialog, which forwards to the Window
 * members.
 */
using System;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interaction logic for NewSampleAndCellPropertiesDialog.xaml
    /// </summary>
    public partial class NewSampleAndCellPropertiesDialog : Window, INewSampleAndCellPropertiesDialog
    {
        public NewSampleAndCellPropertiesDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            // Bindings resolve against the caller's own MainViewModel instance, so two-way
            // bindings in this dialog write straight into that shared object.
            this.DataContext = inDataContextProvider;
        }

        private void HandleActivated(object sender, EventArgs e)
        {
        }

        private void HandleClosing(object sender, EventArgs e)
        {
        }

        Nullable<bool> INewSampleAndCellPropertiesDialog.ShowDialog()
        {
            return this.ShowDialog();
        }

        Nullable<bool> INewSampleAndCellPropertiesDialog.DialogResult
        {
            set { this.DialogResult = value; }
            get { return this.DialogResult; }
        }
    }
}
