using DilGui.Model;

namespace DilGui.ViewModel
{
    /// <summary>
    /// Fixed header node for the standard reference data tables.
    /// </summary>
    public class StdRefDataHeaderViewModel : ProjectTreeItem
    {
        #region Fields
        /// <summary>
        /// Reference to the main model
        /// </summary>
        private IMainModel _model;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Create a new instance of the StdRefDataHeaderViewModel
        /// class.
        /// </summary>
        /// <param name="model">Reference to the main model</param>
        public StdRefDataHeaderViewModel(IMainModel model)
        {
            _model = model;

            // As with the other headers, Path, Name and DisplayString all hold the same label.
            ItemType = ProjectTreeItemType.Header;
            Path = "Standard Reference Data";
            Name = "Standard Reference Data";
            DisplayString = "Standard Reference Data";
        }
        #endregion Constructors
    }
}
