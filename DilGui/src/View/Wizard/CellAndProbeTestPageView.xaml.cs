/*
 * Code-behind for a wizard page user control; it only loads its XAML-defined content, with no
 * logic of its own.
 */
using System.Windows.Controls;

namespace DilGui.View.Wizard
{
    /// <summary>
    /// Interaction logic for CellAndProbeTestPageView.xaml
    /// </summary>
    public partial class CellAndProbeTestPageView : UserControl
    {
        public CellAndProbeTestPageView()
        {
            InitializeComponent();
        }
    }
}
