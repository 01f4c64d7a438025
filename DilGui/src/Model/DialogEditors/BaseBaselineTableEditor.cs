/*
 * Abstract base for dialogs that generate a baseline table, either under a new name or by
 * overwriting a table picked from a list whose first entry is NoBaselineContainer. The two radio
 * options switch which input is enabled. CreateTable has the derived LoadDataIntoContainer fill
 * _baselineTableCont, validates it and generates the table through the doc communicator, stores
 * the returned path, and then calls the derived CloseDialog.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using DilGui.Model.DataContainers;

namespace DilGui.Model.DialogEditors
{
    public abstract class BaseBaselineTableEditor : BaseForViewAndBaselineEditors
    {
        #region Protected Class members

        /// <summary>
        /// Filled by the derived LoadDataIntoContainer right before validation and generation.
        /// </summary>
        protected BaselineGeneratorContainer _baselineTableCont;

        #endregion

        #region Public properties

        public int NumberOfPoints
        {
            get; set;
        }

        #endregion

        #region Properties for Binding Convenience

        public bool IsBaselineTableEnabled { get; set; }

        public bool IsNewNameEnabled { get; set; }

        private bool _newNameSelected = true;

        /// <summary>
        /// Choosing a new name disables the table picker and resets its selection to
        /// NoBaselineContainer. Setting false only stores the flag.
        /// </summary>
        public bool NewNameSelected
        {
            get
            {
                return _newNameSelected;
            }
            set
            {
                _newNameSelected = value;
                if (value == true)
                {
                    IsNewNameEnabled = true;
                    IsBaselineTableEnabled = false;
                    SelectedBaselineTable = NoBaselineContainer;
                    RaisePropertyChanged("IsNewNameEnabled");
                    RaisePropertyChanged("IsBaselineTableEnabled");
                    RaisePropertyChanged("SelectedBaselineTable");
                }
            }
        }

        private bool _overwriteSelected;

        /// <summary>
        /// Choosing overwrite enables the picker but leaves SelectedBaselineTable as it was, so the
        /// user must still pick a table.
        /// </summary>
        public bool OverwriteSelected
        {
            get
            {
                return _overwriteSelected;
            }
            set
            {
                _overwriteSelected = value;
                if (value == true)
                {
                    IsNewNameEnabled = false;
                    IsBaselineTableEnabled = true;
                    RaisePropertyChanged("IsNewNameEnabled");
                    RaisePropertyChanged("IsBaselineTableEnabled");
                }
            }
        }

        public BaselineTableContainer SelectedBaselineTable { get; set; }

        public ObservableCollection<BaselineTableContainer> BaselineTablesList { get; protected set; }

        #endregion

        protected void SetupNumberOfPoints(int numPoints)
        {
            NumberOfPoints = numPoints;
        }

        /// <summary>
        /// NoBaselineContainer is inserted at index 0, so it is both the first entry and the
        /// initial selection.
        /// </summary>
        protected void SetupBaselineTablesList()
        {
            ObservableCollection<BaselineTableContainer> tblList = new ObservableCollection<BaselineTableContainer>();
            tblList = _docCommunicator.GetAllBaselineTables();
            tblList.Insert(0, NoBaselineContainer);
            BaselineTablesList = tblList;
            SelectedBaselineTable = NoBaselineContainer;
        }

        /// <summary>
        /// Setting OverwriteSelected to false after NewNameSelected only clears its flag; the
        /// enabled states come from the new-name option.
        /// </summary>
        protected void SetupNewVsOverwriteName(string name)
        {
            NewNameSelected = true;
            OverwriteSelected = false;
            Name = name;
        }

        #region Table Creation

        public string SavedTablePath
        {
            get;
            set;
        }

        /// <summary>
        /// The dialog stays open when creation fails; the error was already shown in
        /// TryToCreateTable.
        /// </summary>
        public void CreateTable()
        {
            if (TryToCreateTable() == false)
            {
                return;
            }
            CloseDialog();
        }

        private bool TryToCreateTable()
        {
            try
            {
                LoadDataIntoContainer();

                // A null path tells the doc communicator to create a new table; otherwise the
                // selected table's path is passed for overwriting.
                string path = IsNewNameEnabled ? null : SelectedBaselineTable.Path;

                bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateGenerateBaselineTable(path, _baselineTableCont));
                if (success == false)
                {
                    return false;
                }

                // SavedTablePath is assigned only after validation passes. An exception from
                // generation is shown below, and the method returns false.
                SavedTablePath = _docCommunicator.GenerateBaselineTable(path, _baselineTableCont);
                return true;
            }
            catch (Exception e)
            {
                _msgBox.ShowError("Issue encountered while trying to create baseline table: " + e.Message + "\n\nBaseline Table not created.");
            }
            return false;
        }

        #endregion

        protected abstract void LoadDataIntoContainer();

        protected abstract void CloseDialog();

        protected BaseBaselineTableEditor() { }

    }
}
