using System.Windows;

namespace DilGui.View.Measurements
{
    /// <summary>
    /// Interaction logic for DefineNewRangeDialog.xaml; the editor closes it by setting DialogResult.
    /// </summary>
    public partial class DefineNewRangeDialog : Window, IDefineNewRangeDialog
    {
        public DefineNewRangeDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();
            this.DataContext = inDataContextProvider;
        }
    }
}
