/*
 * Builds the fixed "Baseline Tables" header row of the project tree, with an empty path and the
 * same name and label. Its three commands pass straight to the main model's handlers for baseline
 * tables versus temperature, versus field, and copied from another project. Each command uses the
 * base class check that always returns true, so the tree never disables them.
 */
namespace DilGui.ViewModel
{
    /// <summary>
    ///     Represents the baseline table group item root item in the project tree view.
    /// </summary>
    public class BaselineTableHeaderViewModel : ProjectTreeItem
    {
        private IMainModel _model;

        // Commands
        public RelayCommand BaselineTableVsTempCommand { get; set; }
        public RelayCommand BaselineTableVsFieldCommand { get; set; }
        public RelayCommand CopyBaselineTableFromAnotherProjectCommand { get; set; }

        public BaselineTableHeaderViewModel(IMainModel model)
        {
            _model = model;
            BaselineTableVsTempCommand = new RelayCommand(_model.HandleBaselineTableVsTemp, AlwaysEnableThisCommand);
            BaselineTableVsFieldCommand = new RelayCommand(_model.HandleBaselineTableVsField, AlwaysEnableThisCommand);
            CopyBaselineTableFromAnotherProjectCommand = new RelayCommand(_model.HandleCopyBaselineTableFromAnotherProject, AlwaysEnableThisCommand);

            ItemType = ProjectTreeItemType.Header;
            Path = "";
            Name = "Baseline Tables";
            DisplayString = "Baseline Tables";
        }
    }
}
