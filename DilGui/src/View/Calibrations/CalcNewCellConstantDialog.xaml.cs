using System.Windows;

namespace DilGui.View.Calibrations
{
    /// <summary>
    /// Interaction logic for CalcNewCellConstantDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class CalcNewCellConstantDialog : Window, ICalcNewCellConstantDialog
    {
        public CalcNewCellConstantDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
