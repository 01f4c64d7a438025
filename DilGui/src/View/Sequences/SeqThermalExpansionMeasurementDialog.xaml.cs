using System.Windows;

namespace DilGui.View.Sequences
{
    /// <summary>
    /// Interaction logic for SeqThermalExpansionMeasurementDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class SeqThermalExpansionMeasurementDialog : Window, ISeqThermalExpansionMeasurementDialog
    {
        public SeqThermalExpansionMeasurementDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
