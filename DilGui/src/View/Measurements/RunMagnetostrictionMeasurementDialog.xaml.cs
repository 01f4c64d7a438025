using System.Windows;

namespace DilGui.View.Measurements
{
    /// <summary>
    /// Interaction logic for RunMagnetostrictionMeasurementDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class RunMagnetostrictionMeasurementDialog : Window, IRunMagnetostrictionMeasurementDialog
    {
        public RunMagnetostrictionMeasurementDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
