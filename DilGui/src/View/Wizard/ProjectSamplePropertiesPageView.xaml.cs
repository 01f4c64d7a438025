using System.Windows.Controls;

namespace DilGui.View.Wizard
{
    /// <summary>
    /// Interaction logic for ProjectSamplePropertiesPageView.xaml (the wizard's project and
    /// sample/cell page); its data context is the page's view model.
    /// </summary>
    public partial class ProjectSamplePropertiesPageView : UserControl
    {
        public ProjectSamplePropertiesPageView()
        {
            InitializeComponent();
        }
    }
}
