/*
 * Drives the merged-view dialog. InitializeFromEdit or InitializeFromDefault loads a
 * MergedViewContainer, then Initialize sets the dialog, the view name and the list of candidate
 * views. Candidates are the non-merged views that have a .dat file in the current project folder;
 * a view is pre-selected when its path is already in the container. ApplyAndStream saves the view,
 * runs it and closes the dialog, and it stops at the first step that fails so the dialog stays
 * open. On save, the selected items are written back to the container.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DilGui.Model
{
    public class MergeItem
    {
        public string ViewName { get; set; }  // The name displayed in Sample Explorer tree
        public string ViewPath { get; set; }  // Independent view name that must be unique throughout the application
        public string ColumnPrefix { get; set; }  // Prefix used to prevent name conflicts
        public bool IsSelected { get; set; }  // Indicates whether this particular view will be included in the MergeView
    }

    public class MergeViewEditor : BaseViewDialogEditor
    {
        public ObservableCollection<MergeItem> MergeViewList { get; set; }  // View input: List of merge views

        private MergedViewContainer _mergedViewContainer;
        private IMergeViewDialog _dlgHandle;
        private bool _isStreaming;

        /// <summary>
        /// The container created here is replaced by either Initialize entry point before the
        /// dialog uses it.
        /// </summary>
        public MergeViewEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;

            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;

            _mergedViewContainer = new MergedViewContainer();
        }

        /// <summary>
        /// A plain auto-property with no side effects, unlike the calibration handling in the raw
        /// dilation editor.
        /// </summary>
        protected override DilGui.Model.DialogEditors.BaseForViewAndBaselineEditors.CalibrationVersionSelectionType SelectedCalVersionSelectionType
        {
            get; set;
        }

        protected override void HandleChildItem(object sender, PropertyChangedEventArgs e)
        {
            // Do Nothing
        }

        public void InitializeFromEdit(IMergeViewDialog dlg, string viewPath)
        {
            // The path must name a merged view: otherwise the cast yields null and Initialize
            // fails on it.
            _mergedViewContainer = _docCommunicator.GetViewProperties(viewPath) as MergedViewContainer;
            Initialize(dlg);
        }

        public void InitializeFromDefault(IMergeViewDialog dlg)
        {
            _mergedViewContainer = _docCommunicator.GetDefaultViewProperties("Merged") as MergedViewContainer;
            Initialize(dlg);
        }

        private void Initialize(IMergeViewDialog dlg)
        {
            _dlgHandle = dlg;
            SetupViewName(_mergedViewContainer.ViewName);
            SetupMergeViewItems();
        }
        /// <summary>
        /// Rebuilds MergeViewList from scratch, so any earlier selections in the list are
        /// discarded.
        /// </summary>
        private void SetupMergeViewItems()
        {
            MergeViewList = new ObservableCollection<MergeItem>();

            ObservableCollection<BaseViewContainer> viewContainers = new ObservableCollection<BaseViewContainer>();  // Adding this container to disconnect from DLRClient object
            ObservableCollection<string> allViewPaths = _docCommunicator.GetListOfViews(null);
            string currentProjectPath = _docCommunicator.GetCurrentProjectPath();

            BaseViewContainer vContainer;
            foreach (string vPath in allViewPaths)
            {
                try
                {
                    // A view whose properties cannot be read is reported and skipped, and the
                    // remaining views are still listed.
                    vContainer = _docCommunicator.GetViewProperties(vPath);
                }
                catch (Exception e)
                {
                    _msgBox.ShowError("Error getting properties for view path:" + vPath + "\n\nException: " + e.Message);
                    continue;
                }

                if (vContainer is MergedViewContainer == false)
                {
                    // Only views already holding stream data qualify, for example view "A" needs
                    // "<project>\A.dat"; merged views are excluded so a merge cannot include
                    // another merge.
                    string streamFileName = currentProjectPath + @"\" + vContainer.ViewName + ".dat";
                    if (File.Exists(streamFileName))
                    {
                        viewContainers.Add(vContainer);
                    }
                }
            }

            MergeItem mergeItem;
            foreach (BaseViewContainer viewContainer in viewContainers)
            {
                mergeItem = new MergeItem() { ViewName = viewContainer.ViewName, ViewPath = viewContainer.Path, ColumnPrefix = "", IsSelected = false };

                // Expects ViewPathParams to be non-null; an item with no matching path stays
                // unselected with an empty prefix.
                for (int i = 0; i < _mergedViewContainer.ViewPathParams.Length; i++)
                {
                    if (mergeItem.ViewPath == _mergedViewContainer.ViewPathParams[i].Path)  // Should only find one and only one match
                    {
                        mergeItem.ColumnPrefix = _mergedViewContainer.ViewPathParams[i].Prefix;
                        mergeItem.IsSelected = true;
                        break;
                    }
                }

                MergeViewList.Add(mergeItem);
            }
        }

        /// <summary>
        /// _isStreaming must be stored before saving, because LoadDataIntoContainer reads it to set
        /// the stream marker.
        /// </summary>
        public void ApplyAndStream(bool isStreaming)
        {
            _isStreaming = isStreaming;

            if (!TryToSaveView())
            { 
                return;
            }

            if (!TryToRunView(isStreaming))
            {
                return;
            }

            CloseDialog();
        }

        /// <summary>
        /// The view is stored only after validation passes; errors from loading, validation or
        /// storing are caught and shown, and false is returned.
        /// </summary>
        protected override bool TryToSaveView()
        {
            try
            {
                LoadDataIntoContainer();

                bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateViewProperties(_mergedViewContainer));
                if (success == false)
                {
                    return false;
                }

                // The returned path is kept in SavedViewPath, presumably for the run step that
                // follows.
                SavedViewPath = _docCommunicator.SetViewProperties(_mergedViewContainer.Path, _mergedViewContainer);
                return true;
            }
            catch (Exception e)
            {
                _msgBox.ShowError("Issue encountered while saving view: " + e.Message + "\n\nView not saved.");
            }

            return false;
        }

        /// <summary>
        /// Only selected items are kept, in list order, and they replace ViewPathParams entirely;
        /// DatFilePathParams is left as loaded.
        /// </summary>
        private void LoadDataIntoContainer()
        {
            _mergedViewContainer.ViewName = Name;

            // Require one unique view name for every view we merge
            List<MergeData> tempList = new List<MergeData>();
            MergeData mergeData;
            foreach (var item in MergeViewList)
            {
                if (item.IsSelected == true)
                {
                    mergeData = new MergeData() { Path = item.ViewPath, Prefix = item.ColumnPrefix };
                    tempList.Add(mergeData);
                }
            }
            _mergedViewContainer.ViewPathParams = tempList.ToArray();

            // A merged view gets the fixed marker "Streaming" rather than a chosen region, or an
            // empty string when not streaming.
            _mergedViewContainer.StreamDataAfterThisPoint = (_isStreaming == true) ? "Streaming" : "";

        }

        protected override void CloseDialog()
        {
            _dlgHandle.DialogResult = true;  // Async function has completed, ok to close the dialog now.
        }
    }
}
