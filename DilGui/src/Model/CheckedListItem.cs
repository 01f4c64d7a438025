using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DilGui.Model
{
    /// <summary>
    /// A container that holds an object and whether it's checked or not.  Used to fill checked lists in the GUI.
    /// </summary>
    /// <typeparam name="T">any type</typeparam>
    public class CheckedListItem <T> : INotifyPropertyChanged
    {
        
        #region Public properties

        /// <summary>
        /// Fields are assigned directly, so construction raises no PropertyChanged. Items start
        /// unchecked and enabled.
        /// </summary>
        public CheckedListItem(T item, bool isChecked = false, bool isCheckItemEnabled = true)
        {
            _item = item;
            _isChecked = isChecked;
            _isCheckItemEnabled = isCheckItemEnabled;
        }

        private bool _isChecked;

        public bool IsChecked 
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                // CallerMemberName fills in "IsChecked", so the name always matches the property.
                // The same applies to Item and IsCheckItemEnabled.
                RaisePropertyChanged();
            }
        }

        private T _item;
        
        /// <summary>
        /// Item to check
        /// </summary>
        public T Item 
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
                RaisePropertyChanged();
            }
        }

        private bool _isCheckItemEnabled;

        /// <summary>
        /// Enables/Disables the item in the Checked List in the GUI.
        /// </summary>
        public bool IsCheckItemEnabled
        {
            get
            {
                return _isCheckItemEnabled;
            }
            set
            {
                _isCheckItemEnabled = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Required to bind in the View
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Raise Property Changed methods

        ///<summary> Raise PropertyChanged notification
        ///</summary>
        public void RaisePropertyChanged([CallerMemberName] string caller = "")
        {
            // With no subscriber nothing is raised, which happens before a view binds.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(caller));
            }
        }
        #endregion
    }
}
