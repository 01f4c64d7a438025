using System.Windows;

namespace DilGui.View.Measurements
{
    /// <summary>
    /// Interaction logic for RunContinuousMeasurementDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class RunContinuousMeasurementDialog : Window, IRunContinuousMeasurementDialog
    {
        public RunContinuousMeasurementDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
