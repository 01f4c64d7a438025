using System.Windows;

namespace DilGui.View.Calibrations
{
    /// <summary>
    /// Interaction logic for EditProbeCalibrationDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class EditProbeCalibrationDialog : Window, IEditProbeCalibrationDialog
    {
        public EditProbeCalibrationDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
