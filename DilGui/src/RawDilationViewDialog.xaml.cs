/*
 * Modal WPF window bound to the caller's MainViewModel. IRawDilationViewDialog exposes its
 * ShowDialog and DialogResult by forwarding to the Window's own members.
 */
using System;
using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interaction logic for RawDilationViewDialog.xaml
    /// </summary>
    public partial class RawDilationViewDialog : Window, IRawDilationViewDialog
    {
        public RawDilationViewDialog(MainViewModel inDataContextProvider)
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

        Nullable<bool> IRawDilationViewDialog.ShowDialog()
        {
            return this.ShowDialog();
        }

        Nullable<bool> IRawDilationViewDialog.DialogResult
        {
            // Assigning it closes a window shown modally; assigning it on a window not opened
            // through ShowDialog throws InvalidOperationException.
            set { this.DialogResult = value; }
            get { return this.DialogResult; }
        }
    }
}
