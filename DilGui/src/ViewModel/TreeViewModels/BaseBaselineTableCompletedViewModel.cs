/*
 * Provides the shared base for project tree rows of completed baseline tables. The constructor
 * copies a table container's path, name, display text, sample length and angle, and turns each row
 * of its table data into a DataLine for display. Four commands pass straight to main model
 * handlers and are always enabled. A helper looks up chosen measurement scans in the model and
 * joins their name-and-property strings into one newline-separated text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DilGui.Model;

namespace DilGui.ViewModel.TreeViewModels
{
    /// <summary>
    ///     Represents a baseline table item in the project tree view.
    /// </summary>
    public abstract class BaseBaselineTableCompletedViewModel : ProjectTreeItem
    {
        protected IMainModel _model;

        public RelayCommand EditBaselineTableCommand { get; private set; }
        public RelayCommand ViewBaselineTableInMvCommand { get; private set; }
        public RelayCommand ViewInterpolatedBaselineTableInMvCommand { get; set; }
        public RelayCommand SaveBaselineTableAsCommand { get; set; }

        protected BaseBaselineTableCompletedViewModel(IMainModel model, BaselineTableContainer baselineTableContainer)
        {
            _model = model;
            EditBaselineTableCommand = new RelayCommand(_model.HandleEditBaselineTable, AlwaysEnableThisCommand);
            ViewBaselineTableInMvCommand = new RelayCommand(_model.HandleViewBaselineTableInMv, AlwaysEnableThisCommand);
            ViewInterpolatedBaselineTableInMvCommand = new RelayCommand(_model.HandleViewInterpolatedBaselineTableInMv, AlwaysEnableThisCommand);
            SaveBaselineTableAsCommand = new RelayCommand(_model.HandleSaveBaselineTableAs, AlwaysEnableThisCommand);

            Path = baselineTableContainer.Path;  
            Name = baselineTableContainer.TableName;
            DisplayString = baselineTableContainer.NameAndPropString;
            ItemType = ProjectTreeItemType.BaselineTable;
            ItemStatus = ProjectTreeItemStatus.NotApplicable;

            SampleLength = baselineTableContainer.SampleLength;
            RotationAngle = baselineTableContainer.Angle;

            DataTable = new ObservableCollection<DataLine>();
            foreach (List<string> line in baselineTableContainer.Table.data)
            {
                // Each row is read by position: entry 0 becomes the temperature or field, 1 the
                // dilation and 2 the expansion coefficient. A row with fewer than three entries
                // makes the indexing throw.
                DataLine dl = new DataLine() { TempOrField = line[0], Dilation = line[1], ExpansionCoeff = line[2] };
                DataTable.Add(dl);
            }
        }

        /// <summary>
        /// Returns the joined strings in input order, one per line, with no trailing newline. For
        /// example, scan names "a" and "b" give a's string, a newline, then b's string. A null or
        /// empty array gives an empty string.
        /// </summary>
        public string CreateSelectedMeasScanString(string[] measScans)
        {
            var retVal = "";
            if (measScans != null)
            {
                //The measurement scan container has a special csv version of its name and properties.  That is what we want to return here
                var measScanList = measScans.ToList();
                var firstLine = true;
                foreach (var measScan in measScanList)
                {
                    var selectedMeasScan = _model.GetMeasurementRegion(measScan);
                    if (firstLine)
                    {
                        retVal = selectedMeasScan.NameAndPropString;
                        firstLine = false;
                    }
                    else
                    {
                        retVal = retVal + "\n" + selectedMeasScan.NameAndPropString;
                    }
                }
            }

            return retVal;
        }

        //***  New information to be exposed by this derived class
        public string SelectedMeasurementScans { get; protected set; }

        public double SampleLength { get; protected set; }

        public double RotationAngle { get; protected set; }

        public ObservableCollection<DataLine> DataTable { get; protected set; }
    }
}
