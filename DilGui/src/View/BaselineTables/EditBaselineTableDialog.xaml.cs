using System.Windows;

namespace DilGui.View.BaselineTables
{
    /// <summary>
    /// Interaction logic for EditBaselineTableDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class EditBaselineTableDialog : Window, IEditBaselineTableDialog
    {
        public EditBaselineTableDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
