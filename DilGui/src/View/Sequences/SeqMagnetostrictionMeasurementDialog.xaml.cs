using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DilGui.ViewModel;

namespace DilGui.View.Sequences
{
    /// <summary>
    /// Interaction logic for SeqMagnetostrictionMeasurementDialog.xaml
    /// </summary>
    public partial class SeqMagnetostrictionMeasurementDialog : Window, ISeqMagnetostrictionMeasurementDialog
    {

        #region Constructors

        /// <summary>
        /// Shares the main window's view model, so the sequence settings bound here are the same
        /// MainViewModel data.
        /// </summary>
        public SeqMagnetostrictionMeasurementDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();

            //re-setting the dialog's data context to that of the window it came from.
            this.DataContext = inDataContextProvider;
        }

        #endregion
    }
}
