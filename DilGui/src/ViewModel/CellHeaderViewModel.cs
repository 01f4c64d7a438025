/*
 * Fixed tree header titled "Cells", using that text everywhere.
 */
namespace DilGui.ViewModel {
	#region Cells Header Info
	public class CellHeaderViewModel : ProjectTreeItem {

		public CellHeaderViewModel() {
			ItemType = ProjectTreeItemType.Header;
			Path = "Cells";
			Name = "Cells";
			DisplayString = "Cells";
		}
	}
	#endregion
}
