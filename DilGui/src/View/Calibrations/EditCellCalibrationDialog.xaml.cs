using System.Windows;

namespace DilGui.View.Calibrations
{
    /// <summary>
    /// Interaction logic for EditCellCalibrationDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class EditCellCalibrationDialog : Window, IEditCellCalibrationDialog
    {
        public EditCellCalibrationDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
