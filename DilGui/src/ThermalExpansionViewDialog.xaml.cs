using System.Windows;

namespace DilGui
{
    /// <summary>
    /// Interaction logic for ThermalExpansionViewDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class ThermalExpansionViewDialog : Window, IThermalExpansionViewDialog
    {
        public ThermalExpansionViewDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
