/*
 * Modal WPF window bound to the MainViewModel given to its constructor. It is driven through
 * IMergeViewDialog, whose explicit members pass straight to the Window's own.
 */
using System;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interaction logic for MergeViewDialog.xaml
    /// </summary>
    public partial class MergeViewDialog : Window, IMergeViewDialog
    {
        public MergeViewDialog(MainViewModel inDataContextProvider)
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

        Nullable<bool> IMergeViewDialog.ShowDialog()
        {
            // Blocks until the window closes and returns its DialogResult, which is false when the
            // user closes it without a result being set.
            return this.ShowDialog();
        }

        Nullable<bool> IMergeViewDialog.DialogResult
        {
            set { this.DialogResult = value; }
            get { return this.DialogResult; }
        }
    }
}
