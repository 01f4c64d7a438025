/*
 * Lets the user edit a stored baseline table. The table's string rows become editable DataLine
 * objects, and the labels and reference-table choice depend on whether the table is thermal
 * expansion or magnetostriction. InitializeFromEdit must run first: it loads the table by path,
 * fills the rows and sets up the type-specific state. Save rebuilds the rows as three-cell string
 * lists in the same container, applies the name and reference choice, validates, writes under the
 * loaded path, and closes the dialog only on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using DilGui.Model.DataContainers;
using DilGui.Model.DialogEditors;

namespace DilGui.Model
{
    /// <summary>
    /// One editable table row. Its columns match cells 0, 1 and 2 of a stored row: the swept
    /// temperature or field, the dilation, and the expansion coefficient.
    /// </summary>
    public class DataLine
    {
        public String TempOrField
        {
            get;
            set;
        }

        public String Dilation
        {
            get;
            set;
        }

        public String ExpansionCoeff
        {
            get;
            set;
        }
    }

    public class EditBaselineTableEditor : BaseDialogEditor
    {
        private BaselineTableContainer _baselineTableCont;
        private IEditBaselineTableDialog _dlgHandle;
        /// <summary>
        /// A single shared "&lt;None&gt;" entry. It is inserted into the reference list and also
        /// used as the selection, so the same instance is both listed and selected.
        /// </summary>
        protected readonly StdRefTableContainer NoStdRefContainer = new StdRefTableContainer() { Description = "<None>" };

        public EditBaselineTableEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;

            _baselineTableCont = new BaselineTableContainer();
            StdRefTablesList = new ObservableCollection<StdRefTableContainer>();
            DataTable = new ObservableCollection<DataLine>();
        }

        public String TableName
        {
            get;
            set;
        }

        public Double SampleLength
        {
            get;
            private set;
        }

        /// <summary>
        /// The fixed condition of the sweep: the field for thermal expansion tables and the
        /// temperature for magnetostriction tables. TempOrFieldLabel names it.
        /// </summary>
        public Double TempOrFieldValue
        {
            get;
            private set;
        }

        public String TempOrFieldLabel
        {
            get;
            private set;
        }

        public Double RotationAngle
        {
            get;
            private set;
        }

        public Boolean IsStdRefEnabled
        {
            get;
            private set;
        }

        public StdRefTableContainer SelectedStdRefDataTable
        {
            get;
            set;
        }

        public ObservableCollection<StdRefTableContainer> StdRefTablesList
        {
            get;
            private set;
        }

        public String TempOrFieldDataColumnLabel
        {
            get;
            private set;
        }

        public ObservableCollection<DataLine> DataTable
        {
            get;
            set;
        }

        public void InitializeFromEdit(IEditBaselineTableDialog dlg, String baselineTablePath)
        {
            _dlgHandle = dlg;
            _baselineTableCont = _docCommunicator.GetBaselineTable(baselineTablePath);

            TableName = _baselineTableCont.TableName;
            SampleLength = _baselineTableCont.SampleLength;
            RotationAngle = _baselineTableCont.Angle;

            // Clears earlier rows so that a repeated initialization does not append to them.
            DataTable.Clear();
            DataLine dataLine;
            foreach (var data in _baselineTableCont.Table.data)
            {
                // Each stored row must have at least three cells, or indexing throws. Any cells
                // after the third are dropped and are not written back on save.
                dataLine = new DataLine()
                    {
                        TempOrField = data[0],
                        Dilation = data[1],
                        ExpansionCoeff = data[2]
                    };
                DataTable.Add(dataLine);
            }

            switch (_baselineTableCont.BaselineTableType)
            {
                // A thermal expansion table sweeps temperature, so the fixed value is labelled
                // "Field" and the data column "Temperature (K)". Only this type offers a standard
                // reference table.
                case BaselineTableType.ThermalExpansion:
                    TempOrFieldLabel = "Field";
                    TempOrFieldValue = _baselineTableCont.Field;
                    IsStdRefEnabled = true;
                    var allStdRefTables = new ObservableCollection<StdRefTableContainer>();
                    allStdRefTables = _docCommunicator.GetAllStdRefTables();
                    // "<None>" goes first so that it appears at the top of the list.
                    allStdRefTables.Insert(0, NoStdRefContainer);
                    StdRefTablesList = allStdRefTables;
                    // An empty reference path is normalized to null and shown as "<None>".
                    if (String.IsNullOrEmpty(_baselineTableCont.StandardReferencePath))
                    {
                        _baselineTableCont.StandardReferencePath = null;
                        SelectedStdRefDataTable = NoStdRefContainer;
                    }
                    else
                    {
                        // The entry whose Path equals the stored path is selected, and a later
                        // duplicate overrides an earlier one. If nothing matches, the previous
                        // selection is kept.
                        foreach (var stdRefDataTable in StdRefTablesList)
                        {
                            if (stdRefDataTable.Path == _baselineTableCont.StandardReferencePath)
                            {
                                SelectedStdRefDataTable = stdRefDataTable;
                            }
                        }
                    }

                    TempOrFieldDataColumnLabel = "Temperature (K)";
                    break;
                // The reverse case: field is swept and temperature is fixed. There is no reference
                // table, so the selection is null and is ignored on save.
                case BaselineTableType.Magnetostriction:
                    TempOrFieldLabel = "Temperature";
                    TempOrFieldValue = _baselineTableCont.Temperature;
                    IsStdRefEnabled = false;
                    SelectedStdRefDataTable = null;
                    TempOrFieldDataColumnLabel = "Field (Oe)";
                    break;
                // Any other table type is rejected with an exception before the dialog can be
                // used.
                default:
                    throw new ArgumentException("Unhandled Baseline Table type: " + _baselineTableCont.BaselineTableType);
            }
        }

        public void Save()
        {
            LoadDataIntoContainer();
            // Validation and writing both use the loaded container's own path, so the table is
            // edited in place rather than created anew.
            var validationSuccess = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateBaselineTable(_baselineTableCont.Path, _baselineTableCont));
            if (!validationSuccess)
                return;

            _docCommunicator.SetBaselineTable(_baselineTableCont.Path, _baselineTableCont);
            CloseDialog();
        }

        private void LoadDataIntoContainer()
        {
            _baselineTableCont.TableName = TableName;

            // The reference path changes only for thermal expansion tables with a selection.
            // Choosing "<None>" writes that entry's Path.
            if (_baselineTableCont.BaselineTableType == BaselineTableType.ThermalExpansion && SelectedStdRefDataTable != null)
            {
                _baselineTableCont.StandardReferencePath = SelectedStdRefDataTable.Path;
            }

            // A new row list replaces Table.data completely. The header and every other table
            // property keep their loaded values.
            var newData = new List<List<string>>();
            List<string> dataLine;
            foreach (var data in DataTable)
            {
                dataLine = new List<string>();
                dataLine.Add(data.TempOrField);
                dataLine.Add(data.Dilation);
                dataLine.Add(data.ExpansionCoeff);
                newData.Add(dataLine);
            }
            _baselineTableCont.Table.data = newData;
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;
        }
    }
}
