/*
 * Fixed tree header titled "Calibrations", with identical path, name and display text.
 */
namespace DilGui.ViewModel {
	#region Calibrations Header Info
	public class CalibrationsHeaderViewModel : ProjectTreeItem {
		public CalibrationsHeaderViewModel() {
			ItemType = ProjectTreeItemType.Header;
			Path = "Calibrations";
			Name = "Calibrations";
			DisplayString = "Calibrations";
		}
	}
	#endregion
}
