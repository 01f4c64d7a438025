using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DilGui.ViewModel.WizardViewModels
{
    /// <summary>
    /// Base View Model for use with the Wizard
    /// </summary>
    public abstract class WizardPageViewModelBase : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Flag indicating if the view model is for the current page.
        /// </summary>
        private bool _isCurrentPage;

        /// <summary>
        /// Reference to main model
        /// </summary>
        protected IMainModel _model;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Create a new instance of the WizardPageViewBase class.
        /// </summary>
        /// <param name="inModel">Reference to the main model</param>
        protected WizardPageViewModelBase(IMainModel inModel)
        {
            // Derived pages reach the model through this protected field.
            _model = inModel;
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets or sets a flag indicating if the view model is for the
        /// current page.  Only one model should have this set to true at
        /// any one time.
        /// </summary>
        public bool IsCurrentPage
        {
            get
            {
                return _isCurrentPage;
            }
            set
            {
                // Skipping unchanged values keeps the event from firing when a page is
                // re-selected.
                if (value == _isCurrentPage)
                    return;

                _isCurrentPage = value;
                // Only this property uses the virtual OnPropertyChanged. The others go through
                // RaisePropertyChanged.
                OnPropertyChanged("IsCurrentPage");
            }
        }

        /// <summary>
        /// Returns if the current UI entries are valid.
        /// </summary>
        /// <returns></returns>
        internal abstract bool IsValid();
        #endregion Public Properties

        #region INotifyPropertyChanged Interface Members
        /// <summary>
        /// Event handler for when the a view model property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method of the event handler for when the value of a view model
        /// property has been changed.
        /// </summary>
        /// <param name="propertyName">Name of the proeprty that has been changed</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means a handler removed between the check and the call cannot
            // cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        } // OnPropertyChanged

        /// <summary>
        /// Raises the property changed eventb
        /// </summary>
        /// <param name="caller">Name of the item that was changed</param>
        public void RaisePropertyChanged([CallerMemberName] string caller = "")
        {
            // This raises the same event as OnPropertyChanged. With no argument, the compiler
            // supplies the calling member's name.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(caller));
            }
        }
        #endregion INotifyPropertyChanged Interface Members
    } // WizardPageViewModelBase
}
