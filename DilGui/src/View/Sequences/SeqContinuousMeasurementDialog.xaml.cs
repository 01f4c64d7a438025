using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DilGui.ViewModel;

namespace DilGui.View.Sequences
{
    /// <summary>
    /// Interaction logic for SeqContinuousMeasurementDialog.xaml
    /// </summary>
    public partial class SeqContinuousMeasurementDialog : Window, ISeqContinuousMeasurementDialog
    {
        #region Constructors

        /// <summary>
        /// Shares the main window's view model, so the sequence settings bound here are the same
        /// MainViewModel data.
        /// </summary>
        public SeqContinuousMeasurementDialog(MainViewModel inDataContextProvider)
        {
            InitializeComponent();

            //re-setting the dialog's data context to that of the window it came from.
            this.DataContext = inDataContextProvider;
        }



        #endregion
    }
}
