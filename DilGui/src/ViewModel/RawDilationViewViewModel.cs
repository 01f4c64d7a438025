using DilGui.Model;
using DilGui.Model.DataContainers;

namespace DilGui.ViewModel
{
    /// <summary>
    /// View model for a not strateaming raw dilaiton view
    /// header.
    /// </summary>
    public sealed class RawDilationViewNotStreamingViewModel : BaseViewViewModel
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
        /// Gets or sets the command for showing a raw dilation view.
        /// </summary>
        public RelayCommand RawDilationViewCommand { get; set; }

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
        /// Create a new instance of the RawDilationViewNotStreamingViewModel
        /// class.
        /// </summary>
        /// <param name="model">Reference to main model</param>
        /// <param name="viewContainer">Reference to the view container</param>
        public RawDilationViewNotStreamingViewModel(IMainModel model, RawDilationViewContainer viewContainer)
            : base(model, viewContainer)
        {
            // _model here is the reference set by the base constructor, so these commands bind to
            // the same model.
            OpenViewGraphCommand = new RelayCommand(_model.HandleOpenViewGraph, AlwaysEnableThisCommand);
            GenerateViewCommand = new RelayCommand(_model.HandleGenerateView, AlwaysEnableThisCommand);
            RawDilationViewCommand = new RelayCommand(_model.HandleRawDilationView, AlwaysEnableThisCommand);
            RenameViewCommand = new RelayCommand(_model.HandleRenameView, AlwaysEnableThisCommand);
            ExportViewToCommand = new RelayCommand(_model.HandleExportViewTo, AlwaysEnableThisCommand);
            // The subtype distinguishes raw dilation views from thermal expansion views, which
            // share the base class.
            ItemSubType = ProjectTreeItemSubType.ViewRaw;
            // The selected scans are flattened to one display string by the base class helper.
            SelectedMeasurementScans = CreateSelectedMeasScanString(viewContainer.SelectedMeasurementScans);
            StreamDataAfterThisPoint = viewContainer.StreamDataAfterThisPoint;
            Offset = viewContainer.Offset;
            // Both calibration lookups are dereferenced directly, so the stored version
            // identifiers must resolve.
            CellCalVersion = _model.GetCellCalibrationVersion(viewContainer.CellCalibrationVersion).DisplayInfo;
            ProbeCalVersion = _model.GetProbeCalibrationVersion(viewContainer.ProbeCalibrationVersion).DisplayInfo;
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets the offset in nanometeres.
        /// </summary>
        public double Offset { get; private set; }
        #endregion Public Properties
    }

    /// <summary>
    /// View model for a streamign raw dilation view
    /// header.
    /// </summary>
    public class RawDilationViewStreamingViewModel : ProjectTreeItem
    {
        #region Fields
        /// <summary>
        /// Reference to the model
        /// </summary>
        private IMainModel _model;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Create a new instance of the RawDilationViewStreamingViewModel.
        /// </summary>
        /// <param name="model">Reference to main model</param>
        /// <param name="viewContainer">Reference to the view container</param>
        public RawDilationViewStreamingViewModel(IMainModel model, RawDilationViewContainer viewContainer)
        {
            // A streaming view offers no commands. Only identity and status are set.
            _model = model;
            Path = viewContainer.Path;
            Name = viewContainer.ViewName;
            // NameAndStatus is used while streaming, in place of a plain name.
            DisplayString = viewContainer.NameAndStatus;
            ItemType = ProjectTreeItemType.View;
            ItemSubType = ProjectTreeItemSubType.ViewRaw;
            // RunningOrStreaming is what separates this node from
            // RawDilationViewNotStreamingViewModel in the tree.
            ItemStatus = ProjectTreeItemStatus.RunningOrStreaming;
        }
        #endregion Constructors
    }
}
