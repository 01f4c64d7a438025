using DilGui.Model;
using DilGui.Model.DataContainers;

namespace DilGui.ViewModel
{
    /// <summary>
    /// View model for a not streaming thermal expansion view
    /// header.
    /// </summary>
    public sealed class ThermalExpansionViewNotStreamingViewModel : BaseViewViewModel
    {
        #region Commands
        /// <summary>
        /// Gets the command for opening a view graph.
        /// </summary>
        public RelayCommand OpenViewGraphCommand { get; private set; }

        /// <summary>
        /// Gets the command for genreating a view.
        /// </summary>
        public RelayCommand GenerateViewCommand { get; private set; }

        /// <summary>
        /// Gets or sets the command for showing a thermal expansion view.
        /// </summary>
        public RelayCommand ThermalExpansionViewCommand { get; set; }

        /// <summary>
        /// Gets or sets the command for renaming a view.
        /// </summary>
        public RelayCommand RenameViewCommand { get; set; }

        /// <summary>
        /// Gets or sets the command for saving a view in an
        /// exported file.
        /// </summary>
        public RelayCommand ExportViewToCommand { get; set; }
        #endregion Commands

        #region Constructors
        /// <summary>
        /// Create a new instance of the ThermalExpansionViewNotStreamingViewModel
        /// class.
        /// </summary>
        /// <param name="model">Reference to main model</param>
        /// <param name="viewContainer">Reference to the view container</param>        
        public ThermalExpansionViewNotStreamingViewModel(IMainModel model, ThermalExpansionViewContainer viewContainer)
            :base(model, viewContainer)
        {
            // _model is the reference set by the base constructor.
            OpenViewGraphCommand = new RelayCommand(_model.HandleOpenViewGraph, AlwaysEnableThisCommand);
            GenerateViewCommand = new RelayCommand(_model.HandleGenerateView, AlwaysEnableThisCommand);
            ThermalExpansionViewCommand = new RelayCommand(_model.HandleThermalExpansionView, AlwaysEnableThisCommand);
            RenameViewCommand = new RelayCommand(_model.HandleRenameView, AlwaysEnableThisCommand);
            ExportViewToCommand = new RelayCommand(_model.HandleExportViewTo, AlwaysEnableThisCommand);
            ItemSubType = ProjectTreeItemSubType.ViewThermExp;
            // There is no default case, so an analysis type not listed here leaves AnalysisType
            // null.
            switch(viewContainer.ThermExpAnalysisType)
            {
                case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Absolute:
                    AnalysisType = "Absolute Thermal Expansion Assuming Ideal FuSi Cell Expansion";
                    break;
                case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.AbsoluteWithRef:
                    AnalysisType = "Absolute Thermal Expansion with Standard Reference Baseline";
                    break;
                case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Other:
                    AnalysisType = "Other";
                    break;
                case ThermalExpansionViewContainer.ThermalExpansionAnalysisType.Relative:
                    AnalysisType = "Relative";
                    break;
            }
            // The selected scans are flattened to one display string by the base class helper.
            SelectedMeasurementScans = CreateSelectedMeasScanString(viewContainer.SelectedMeasurementScans);
            StreamDataAfterThisPoint = viewContainer.StreamDataAfterThisPoint;
            // A null or empty table name shows as "" with no lookup. A non-empty name must
            // resolve, because the result is dereferenced.
            BaselineTable = (string.IsNullOrEmpty(viewContainer.BaselineTable)) ? "" : _model.GetBaselineTable(viewContainer.BaselineTable).NameAndPropString;
            // The standard reference table is looked up in the same store as the comparison table
            // on the next line.
            StdRefDataTable = (string.IsNullOrEmpty(viewContainer.StdRefDataTable)) ? "" : _model.GetStdRefTable(viewContainer.StdRefDataTable).NameAndPropString;
            // The comparison table also resolves through GetStdRefTable, not through the baseline
            // table store.
            ComparisonRefTable = (string.IsNullOrEmpty(viewContainer.ComparisonRefTable)) ? "" : _model.GetStdRefTable(viewContainer.ComparisonRefTable).NameAndPropString;
            TempSlopeAvg = viewContainer.TempSlopeAvg;
            DilationAvgAndOutputInterval = viewContainer.DilationAvgAndOutputInterval;
            Offset = viewContainer.Offset;
            // Both calibration lookups are dereferenced directly, so the stored version
            // identifiers must resolve.
            CellCalVersion = _model.GetCellCalibrationVersion(viewContainer.CellCalibrationVersion).DisplayInfo;
            ProbeCalVersion = _model.GetProbeCalibrationVersion(viewContainer.ProbeCalibrationVersion).DisplayInfo;
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets the type of analysis.  Either Absolute, Absolute With Reference,
        /// Relative or Other.
        /// </summary>
        public string AnalysisType { get; private set; }

        /// <summary>
        /// Gets the baseline table name.
        /// </summary>
        public string BaselineTable { get; private set; }

        /// <summary>
        /// Gets the name of the standard reference data table.
        /// </summary>
        public string StdRefDataTable { get; private set; }

        /// <summary> 
        /// Gets the name of the comparisons reference table.
        /// </summary>
        public string ComparisonRefTable { get; private set; }

        /// <summary>
        /// Gets the temperature slope average in Kelvin.
        /// </summary>
        public double TempSlopeAvg { get; private set; }

        /// <summary>
        /// Gets the dilation average and output intervie in KelvinTimesTenToMinusTenth.
        /// </summary>
        public double DilationAvgAndOutputInterval { get; private set; }

        /// <summary>
        /// Gets the offset in nanometeres.
        /// </summary>
        public double Offset { get; private set; }
        #endregion Public Properties
    }

    /// <summary>
    /// View model for a thermal expansion view that
    /// currently being streamed
    /// </summary>
    public class ThermalExpansionViewStreamingViewModel : ProjectTreeItem
    {
        #region Fields
        /// <summary>
        /// Reference to the model
        /// </summary>
        private IMainModel _model;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Create a new instance of the ThermalExpansionViewStreamingViewModel.
        /// </summary>
        /// <param name="model">Reference to main model</param>
        /// <param name="viewContainer">Reference to the view container</param>
        public ThermalExpansionViewStreamingViewModel(IMainModel model, ThermalExpansionViewContainer viewContainer)
        {
            // A streaming view offers no commands. Only identity and status are set.
            _model = model;
            Path = viewContainer.Path;
            Name = viewContainer.ViewName;
            // NameAndStatus is used while streaming, in place of a plain name.
            DisplayString = viewContainer.NameAndStatus;
            ItemType = ProjectTreeItemType.View;
            ItemSubType = ProjectTreeItemSubType.ViewThermExp;
            // RunningOrStreaming is what separates this node from
            // ThermalExpansionViewNotStreamingViewModel.
            ItemStatus = ProjectTreeItemStatus.RunningOrStreaming;
        }
        #endregion Constructors
    }
}
