using System.Windows.Controls;

namespace DilGui.View
{
    /// <summary>
    /// Interaction logic for ViewHeaderView.xaml
    /// </summary>
    public partial class ViewHeaderView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the header view has no code-behind logic.
        /// </summary>
        public ViewHeaderView() : base()
        {
            InitializeComponent();
        }
    }
}
