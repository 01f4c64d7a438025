using DilGui.Model;

namespace DilGui.ViewModel
{
    /// <summary>
    /// Tree node for one standard reference table. It takes no model reference and offers no
    /// commands.
    /// </summary>
    public class StdRefDataTableViewModel : ProjectTreeItem
    {
         #region Constructors
        /// <summary>
        /// Create a new instance of the StdRefDataTableViewModel
        /// class.
        /// </summary>
        /// <param name="stdRefTableCont">Reference to a table container</param>
        public StdRefDataTableViewModel(StdRefTableContainer stdRefTableCont)
        {
            // Path identifies the table. Name is its description, which is not guaranteed unique.
            Path = stdRefTableCont.Path;
            Name = stdRefTableCont.Description;
            DisplayString = stdRefTableCont.NameAndPropString;
            ItemType = ProjectTreeItemType.StdRefTable;
            // Neither the subtype nor the status applies to reference tables, so both are set
            // explicitly.
            ItemSubType = ProjectTreeItemSubType.NotApplicable;
            ItemStatus = ProjectTreeItemStatus.NotApplicable;
        }
        #endregion Constructors
    }
}
