using System.Windows;
using DilGui.ViewModel.WizardViewModels;

namespace DilGui.View.Wizard
{
    /// <summary>
    /// Interaction logic for WizardDialog.xaml: shows the wizard's current page and closes when the
    /// wizard asks to (Cancel, or Next on the last page).
    /// </summary>
    public partial class WizardDialog : Window, IWizardDialog
    {
        public WizardDialog(WizardViewModel wizViewModel)
        {
            InitializeComponent();
            this.DataContext = wizViewModel;
            wizViewModel.RequestClose += (sender, e) => this.Close();
        }
    }
}
