using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Windows.Controls;
using System.Windows.Input;
using DilGui.Model;

namespace DilGui.ViewModel.WizardViewModels
{
    /// <summary>
    /// The WizardViewModel for the dilatometer program.
    /// </summary>
    public class WizardViewModel : INotifyPropertyChanged
    {
        #region Constants

        #endregion


        #region Data

        /// <summary>
        /// The three commands are created on first read of their properties and then reused.
        /// </summary>
        RelayCommand                                        _cancelCommand;
        RelayCommand                                        _moveNextCommand;
        RelayCommand                                        _movePreviousCommand;
        WizardPageViewModelBase                             _currentPage;
        System.Collections.ObjectModel.ReadOnlyCollection
               <WizardPageViewModelBase>                    _pages;
        private readonly IMainModel _mainModel;

        #endregion


        #region Constructor
        /// <summary>
        /// The WizardViewModel is constructed by the WizardDialog and take the _MainModel (IMainModel) as
        /// an argument.
        /// </summary>
        /// <param name="inMainModel"></param>
        public WizardViewModel(IMainModel inMainModel)
        {
            // Must be assigned before Pages is first read, because that read builds every page
            // with this model. Each page constructor then reads the model, and the chamber page
            // can throw on a bad chamber status.
            _mainModel              = inMainModel;

            //the current page of the wizard becomes the first page in the collection _pages, which is a set of Wizard Pages.
            CurrentPage             = Pages[0];

        }

        /// <summary>
        /// Convenience function for defining _cancelCommand, _moveNextCommand, and _moveBackCommand which
        /// are three commands for the controls.  Works because all commands are invoked on crontrols with 
        /// no grouping logic.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool AlwaysEnableThisCommand(object obj)
        {
            return true;
        }
        #endregion


        #region Command Definitions

        /// <summary>
        /// Command which is invoked on the cancel button. Returns after calling Cancel(obj) function.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // Cached so every binding gets the same command instance.
                if (_cancelCommand == null)            
                    _cancelCommand = new RelayCommand(Cancel, AlwaysEnableThisCommand);                
                
                return _cancelCommand;
            }
        }

        /// <summary>
        /// Helper function for the cancel command.  It will usef the private function
        /// OnRequestClose() to close the wizard.
        /// </summary>
        /// <param name="obj"></param>
        private void Cancel(object obj)
        {            
            this.OnRequestClose();
        }

        /// <summary>
        /// Command which is invoked on the previous button. Returns after calling MoveToPreviousPage(obj) function.
        /// </summary>
        public ICommand MovePreviousCommand
        {
            get
            {
                if (_movePreviousCommand == null)            
                    _movePreviousCommand = new RelayCommand(MoveToPreviousPage, CanMoveToPreviousPage);                
                
                return _movePreviousCommand;
            }
        }

        /// <summary>
        /// Helper function for the MovePreviousCommand.  Checks if it is possible for the wizard to move
        /// to the previous page
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanMoveToPreviousPage(object obj)
        {
            // CurrentPageIndex is -1 with no current page, so this is false both on the first page
            // and with no page.
            return (0 < this.CurrentPageIndex);

        }

        /// <summary>
        /// Helper function which updates the currently selected page.  Is a no-op if moving to
        /// the previous page will result in an invalid page selection.
        /// </summary>
        /// <param name="obj"></param>
        private void MoveToPreviousPage(object obj)
        {
            //this function is called when the policy of the wizard is going to be to move back a page.
            //to exectue this policy, we call CanMoveToPreviousPage(null) which will return true if we're not on
            //the first page.  It will be false if we are on the first page.  After checking for policy, we decrement
            //the index of the current page for the wizard.
            if (this.CanMoveToPreviousPage(null))            
                this.CurrentPage = this.Pages[this.CurrentPageIndex - 1];                                    
            
        }

        /// <summary>
        /// Command which is invoked on the next button. Returns after calling MoveToNextPage(obj) function.
        /// </summary>
        public ICommand MoveNextCommand
        {
            get
            {
                if (_moveNextCommand == null)            
                    _moveNextCommand = new RelayCommand(MoveToNextPage, CanMoveToNextPage);                
                
                return _moveNextCommand;
            }
        }

        /// <summary>
        /// Helper function which checks that it is OK to move to the next page, which is true if
        /// the current page is not null and is valid
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanMoveToNextPage(object obj)
        {
           return (CurrentPage != null) && (CurrentPage.IsValid());
        }

        /// <summary>
        /// Helper function which updates the currentlySelectedPage according a check for CanMoveToNextPage.
        /// Or, if on last page of wizard, will close the wizard.
        /// </summary>
        /// <param name="obj"></param>
        private void MoveToNextPage(object obj)
        {
            //this function is called when the policy of the wizard is going to be to move forward.
            //To exectue this policy, we call CanMoveToNextPage(null) which will return us here if
            //we believe that the current page is valid.  When that happens, we check whether we're on
            //the last page.  If so, we close. If not, we move to the next page index.

            if (this.CanMoveToNextPage(null))
            {
                // On the last page, Next closes the wizard instead of advancing. Either way the
                // current page must be valid first.
                if (this.CurrentPageIndex < (this.Pages.Count - 1))                
                    CurrentPage = Pages[CurrentPageIndex + 1];                                    
                else                
                    OnRequestClose();            
            }            
        }


        #endregion

        #region Bindable properties
        /// <summary>
        /// Accessor function for the current page
        /// </summary>
        public WizardPageViewModelBase CurrentPage
        {
            get
            {
                return _currentPage;
            }

            private set
            {
                // Reference comparison, so setting the same page again changes no flags and raises
                // no events. The old page is cleared before the new one is set, so at most one
                // page has IsCurrentPage true.
                if ((object)value == (object)_currentPage)                
                    return;
                
                if (_currentPage != null)                
                    _currentPage.IsCurrentPage = false;                
             
                _currentPage = value;

                if (_currentPage != null)                
                    _currentPage.IsCurrentPage = true;

                //notify that it has changed
                OnPropertyChanged("CurrentPage");
                // IsOnLastPage is derived from CurrentPage and has no notification of its own, so
                // it is raised here.
                OnPropertyChanged("IsOnLastPage");
            }
        }

        /// <summary>
        /// Function which tells us if we are on the last page
        /// </summary>
        public bool IsOnLastPage
        {
            get
            {
                // With three pages this is true only at index 2. With no current page the index is
                // -1, so it is false.
                return ((Pages.Count - 1) == CurrentPageIndex);
            }
        }

        /// <summary>
        /// Accessor function for the pages associated with this wizard
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection
                    <WizardPageViewModelBase> 
            Pages
        {
            get
            {
                // Built once, on the first read, which is the constructor's Pages[0].
                if (_pages == null)                
                    CreatePages();                
                
                return _pages;
            }
        }



        #endregion

        #region RequestClose [event]

        /// <summary>
        /// Raised when the wizard should close: either the cancel button was pressed, or the
        /// next button was pressed on the last page of the wizard.
        /// </summary>
        public event EventHandler RequestClose;

        #endregion

        #region Private helpers

        //creates the list of all pages in the wizard
        private void CreatePages()
        {            
            OpenOrPurgeChamberPageViewModel openOrPurgeChamberPage = new OpenOrPurgeChamberPageViewModel(_mainModel);
            ProjectSamplePropertiesPageViewModel projectSamplePropertiesPage = new ProjectSamplePropertiesPageViewModel(_mainModel);
            CellAndProbeTestPageViewModel cellAndProbeTestPage = new CellAndProbeTestPageViewModel(_mainModel);


            // List order is wizard order: chamber, project and sample, then cell and probe test.
            // Moving pages changes both navigation and which page the wizard starts on.
            var listOfPages = new List<WizardPageViewModelBase>();
            listOfPages.Add(openOrPurgeChamberPage);
            listOfPages.Add(projectSamplePropertiesPage);
            listOfPages.Add(cellAndProbeTestPage);

            _pages = new System.Collections.ObjectModel.ReadOnlyCollection
                               <WizardPageViewModelBase>
                               (listOfPages);

        }

        //little utility function
        private int CurrentPageIndex
        {
            get
            {
                // IndexOf matches by reference here, because the pages do not show an Equals
                // override.
                if (this.CurrentPage == null)                
                    return -1;                
                else                
                    return this.Pages.IndexOf(this.CurrentPage);                    
                
            }
        }

        /// <summary>
        /// Utility funcion for handling closing
        /// </summary>
        void OnRequestClose()
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot make it null.
            EventHandler handler = this.RequestClose;
            if (handler != null)            
                handler(this, EventArgs.Empty);            
            

        }

        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Debugging Aides

        /// <summary>
        /// Helper function to notify that a property has changed.
        /// </summary>
        /// <param name="propertyName"></param>
        void OnPropertyChanged(string propertyName)
        {
            // Same local-copy pattern as OnRequestClose.
            var handler = PropertyChanged;
            if (handler != null)            
                handler(this, new PropertyChangedEventArgs(propertyName));            
        }
        #endregion

    }
}
