/*
 * Builds a tree row for a baseline table that is still being produced. It shows the given name
 * with a "(running...)" suffix, has an empty path and offers no commands.
 */
namespace DilGui.ViewModel
{
    /// <summary>
    ///     Represents a pending baseline table in the project tree view.
    /// </summary>
    public class BaselineTablePendingViewModel : ProjectTreeItem
    {
        private IMainModel _model;

        public BaselineTablePendingViewModel(IMainModel model, string pendingBaselineTableName)
        {
            Path = "";
            Name = pendingBaselineTableName;
            DisplayString = pendingBaselineTableName + " (running...)";
            ItemType = ProjectTreeItemType.BaselineTable;
            ItemSubType = ProjectTreeItemSubType.BaselinePending;
            ItemStatus = ProjectTreeItemStatus.NotApplicable;
        }
    }
}
