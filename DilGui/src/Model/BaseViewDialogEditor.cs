/*
 * Abstract base for dialog editors that save a view and can then run it, optionally streaming. It
 * holds the stream checkbox state and the offset choice, and turns that choice into an OffsetMode
 * and offset pair on a view container. ApplyAndStream and Save follow a fixed order: save through
 * the derived TryToSaveView, run if requested, then close through the derived CloseDialog.
 * TryToRunView reads SavedViewPath, so that property must hold the saved view's path before a run
 * is attempted.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace DilGui.Model
{
    public abstract class BaseViewDialogEditor : DialogEditors.BaseForViewAndBaselineEditors
    {

        #region public properties

        private bool _isStreamChecked;

        /// <summary>
        /// Toggled by the stream checkbox in the view.
        /// </summary>
        public bool IsStreamChecked
        {
            get
            {
                return _isStreamChecked;
            }
            set
            {
                _isStreamChecked = value;
                RaisePropertyChanged("IsStreamChecked");
                // ApplyStreamButtonTitle is computed from this flag and has no setter of its own,
                // so the view only refreshes the button caption because of this extra
                // notification.
                RaisePropertyChanged("ApplyStreamButtonTitle");
            }
        }

        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        public string SelectedStreamAfterThisPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Only derived classes can replace the list; the view binds to it.
        /// </summary>
        public ObservableCollection<string> StreamAfterList { get; protected set; }

        /// <summary>
        /// Passed as the first argument to RunView in TryToRunView, so it must be set before a run.
        /// </summary>
        public string SavedViewPath { get; set; }

        #endregion

        #region Offset Selection Type

        /// <summary>
        /// Each value maps to one OffsetMode and offset pair in LoadOffsetValues: NoOffset gives
        /// Set with 0, FixedOffset gives Set with OffsetValue, and MakeFirstDilationMeasZero gives
        /// FirstDilation with 0.
        /// </summary>
        public enum OffsetSelectionType
        {
            NoOffset,
            FixedOffset,
            MakeFirstDilationMeasZero
        };

        public OffsetSelectionType SelectedOffsetType
        {
            get;
            set;
        }

        #endregion

        #region Properties for View Binding Convenience

        public bool IsOffsetEnabled { get; set; }

        public double OffsetValue { get; set; }

        private bool _isNoOffsetSelected;

        /// <summary>
        /// Behaves like one radio button of three. Only a true value changes the offset type and
        /// resets the offset; setting false just stores the flag and leaves SelectedOffsetType as
        /// it is.
        /// </summary>
        public bool IsNoOffsetSelected
        {
            get
            {
                return _isNoOffsetSelected;
            }
            set
            {
                _isNoOffsetSelected = value;
                if (value == true)
                {
                    SelectedOffsetType = OffsetSelectionType.NoOffset;
                    // The offset is forced to 0 and the entry box is disabled, so a fixed value
                    // typed earlier is dropped once this option is chosen.
                    OffsetValue = 0;
                    IsOffsetEnabled = false;
                    RaisePropertyChanged("OffsetValue");
                    RaisePropertyChanged("IsOffsetEnabled");
                }
            }
        }

        private bool _isfixedOffsetSelected;

        /// <summary>
        /// Unlike the other two options, this one keeps whatever OffsetValue already holds and only
        /// enables editing it.
        /// </summary>
        public bool IsFixedOffsetSelected
        {
            get
            {
                return _isfixedOffsetSelected;
            }
            set
            {
                _isfixedOffsetSelected = value;
                if (value == true)
                {
                    SelectedOffsetType = OffsetSelectionType.FixedOffset;
                    IsOffsetEnabled = true;
                    // OffsetValue is still announced, so a value stored just before this setter
                    // runs (as SetupOffsetType does) shows up in the view.
                    RaisePropertyChanged("OffsetValue");
                    RaisePropertyChanged("IsOffsetEnabled");
                }
            }
        }

        private bool _isFirstDilMeasZeroSelected;

        public bool IsFirstDilationZeroSelected
        {
            get
            {
                return _isFirstDilMeasZeroSelected;
            }
            set
            {
                _isFirstDilMeasZeroSelected = value;
                if (value == true)
                {
                    SelectedOffsetType = OffsetSelectionType.MakeFirstDilationMeasZero;
                    OffsetValue = 0;
                    IsOffsetEnabled = false;
                    RaisePropertyChanged("OffsetValue");
                    RaisePropertyChanged("IsOffsetEnabled");
                }
            }
        }

        #endregion

        #region setup methods

        protected void SetupViewName(string viewName)
        {
            Name = viewName;
        }

        /// <summary>
        /// Maps a stored OffsetMode and offset back onto the three options. For example, Set with 0
        /// selects NoOffset, Set with 2.5 selects FixedOffset holding 2.5, and FirstDilation
        /// selects MakeFirstDilationMeasZero with the offset at 0. Any other mode leaves the
        /// current selection unchanged.
        /// </summary>
        protected void SetupOffsetType(OffsetMode offsetMode, double offset)
        {
            switch (offsetMode)
            {
                case OffsetMode.Set:
                    if (offset == 0)
                    {
                        SelectedOffsetType = OffsetSelectionType.NoOffset;
                        OffsetValue = 0;
                        IsNoOffsetSelected = true;
                    }
                    else
                    {
                        SelectedOffsetType = OffsetSelectionType.FixedOffset;
                        // The value is stored before IsFixedOffsetSelected is set, because that
                        // setter raises OffsetValue and the view should see the new number.
                        OffsetValue = offset;
                        IsFixedOffsetSelected = true;
                    }
                    break;
                case OffsetMode.FirstDilation:
                    SelectedOffsetType = OffsetSelectionType.MakeFirstDilationMeasZero;
                    OffsetValue = 0;
                    IsFirstDilationZeroSelected = true;
                    break;
            }
        }

        #endregion

        #region Save and Run Methods

        /// <summary>
        /// Each step runs only if the previous one succeeded. A failed save skips the run, and a
        /// failed run leaves the dialog open.
        /// </summary>
        public void ApplyAndStream(bool isStreaming)
        {
            if (TryToSaveView() == false)
            {
                return;
            }
            if (TryToRunView(isStreaming) == false)
            {
                return;
            }
            CloseDialog();
        }

        public string ApplyStreamButtonTitle
        {
            get
            {
                if (IsStreamChecked == false)
                {
                    return "Apply";
                }
                else
                {
                    return "Apply and Stream";
                }
            }
        }

        /// <summary>
        /// This can only turn streaming on, never off. A null item is ignored, and so is an item
        /// whose measurement is not running or that is unchecked.
        /// </summary>
        protected void SetIsStreamCheckedIfRunningMeas(CheckedListItem<MeasurementRegionContainer> cItem)
        {
            if (cItem != null)
            {
                if (cItem.Item.IsRunningMeas && (cItem.IsChecked == true))
                {
                    IsStreamChecked = true;
                }
            }
        }

        /// <summary>
        /// Copies the selected offset option into the container that is about to be saved; see the
        /// enum for the mapping.
        /// </summary>
        protected void LoadOffsetValues(BaseViewContainer viewContainer)
        {
            switch (SelectedOffsetType)
            {
                case OffsetSelectionType.NoOffset:
                    viewContainer.OffsetMode = OffsetMode.Set;
                    viewContainer.Offset = 0;
                    break;
                case OffsetSelectionType.FixedOffset:
                    viewContainer.OffsetMode = OffsetMode.Set;
                    viewContainer.Offset = OffsetValue;
                    break;
                case OffsetSelectionType.MakeFirstDilationMeasZero:
                    viewContainer.OffsetMode = OffsetMode.FirstDilation;
                    viewContainer.Offset = 0;
                    break;
            }
        }

        /// <summary>
        /// Saves without running, and closes the dialog only if the save succeeded.
        /// </summary>
        public void Save()
        {
            if (TryToSaveView() == false)
            {
                return;
            }
            CloseDialog();
        }

        /// <summary>
        /// Streaming is passed to RunView as the string "y" or "n". The result from RunView goes
        /// through the error handler, which decides whether to report success. An exception is
        /// shown in a message box and the method returns false.
        /// </summary>
        protected bool TryToRunView(bool isSteaming)
        {
            string isStreamingStr = "";
            if (isSteaming == true)
            {
                isStreamingStr = "y";
            }
            else
            {
                isStreamingStr = "n";
            }
            try
            {
                return _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.RunView(SavedViewPath, isStreamingStr));
            }
            catch (Exception e)
            {
                _msgBox.ShowError("Issue encountered while trying to run view: " + e.Message);
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Implemented by each concrete editor; it returns false when the save did not happen.
        /// </summary>
        protected abstract bool TryToSaveView();

        protected abstract void CloseDialog();

        protected BaseViewDialogEditor() { }
    }
}
