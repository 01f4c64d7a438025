using System.Windows;

namespace DilGui.View.Measurements
{
    /// <summary>
    /// Interaction logic for EditMeasScanPropertiesDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class EditMeasScanPropertiesDialog : Window, IEditMeasScanProperitesDialog
    {
        public EditMeasScanPropertiesDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
