namespace DilGui.ViewModel
{
    /// <summary>
    /// Header node for the views section. It offers commands to create each view kind and to merge
    /// views.
    /// </summary>
    public class ViewHeaderViewModel : ProjectTreeItem
    {
        #region Fields
        /// <summary>
        /// Reference to the main model
        /// </summary>
        private IMainModel _model;
        #endregion Fields

        #region Commands
        /// <summary>
        /// Gets or sets the command for showing a thermal expansion view.
        /// </summary>
        public RelayCommand ThermalExpansionViewCommand { get; set; }

        /// <summary>
        /// Gets or sets the command for showing a magnetostricion view.
        /// </summary>
        public RelayCommand MagnetostrictionViewCommand { get; set; }

        /// <summary>
        /// Gets or sets the command for showing a raw dilation view.
        /// </summary>
        public RelayCommand RawDilationViewCommand { get; set; }
              
        /// <summary>
        /// Gets or sets the command for merging a view.
        /// </summary>
        public RelayCommand MergeViewCommand { get; set; }
        #endregion Commands

        #region Constructors
        /// <summary>
        /// Create a new instance of the ViewHeaderViewModel
        /// class.
        /// </summary>
        public ViewHeaderViewModel(IMainModel model)
        {
            // Assigned first because the commands below bind to this instance.
            _model = model;

            ThermalExpansionViewCommand = new RelayCommand(_model.HandleThermalExpansionView, AlwaysEnableThisCommand);
            MagnetostrictionViewCommand = new RelayCommand(_model.HandleMagnetostrictionView, AlwaysEnableThisCommand);
            RawDilationViewCommand = new RelayCommand(_model.HandleRawDilationView, AlwaysEnableThisCommand);
            MergeViewCommand = new RelayCommand(_model.HandleMergeView, AlwaysEnableThisCommand);

            ItemType = ProjectTreeItemType.Header;
            // Unlike the other headers, Path is empty here and not equal to the label.
            Path = "";
            Name = "Views";
            DisplayString = "Views";
        }
        #endregion Constructors
    }
}
