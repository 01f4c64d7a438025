using System.Windows;

namespace DilGui.View.Measurements
{
    /// <summary>
    /// Interaction logic for RunThermalExpansionMeasurementDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class RunThermalExpansionMeasurementDialog : Window, IRunThermalExpansionMeasurementDialog
    {
        public RunThermalExpansionMeasurementDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
