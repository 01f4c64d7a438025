using System.Windows.Controls;

namespace DilGui.View.Wizard
{
    /// <summary>
    /// Interaction logic for OpenOrPurgeChamberPageView.xaml (the wizard's first page).
    /// </summary>
    public partial class OpenOrPurgeChamberPageView : UserControl
    {
        public OpenOrPurgeChamberPageView()
        {
            InitializeComponent();
        }
    }
}
