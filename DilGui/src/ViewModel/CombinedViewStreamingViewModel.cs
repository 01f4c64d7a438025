/*
 * Simple tree entry for a combined view while it streams. The status is fixed at
 * RunningOrStreaming and there are no commands or .dat check.
 */
namespace DilGui.ViewModel {
	#region CombinedViewStreamingViewModel
	public class CombinedViewStreamingViewModel : ProjectTreeItem {

		private IMainModel _model;

		public CombinedViewStreamingViewModel(IMainModel model, Model.MergedViewContainer viewContainer) {
			_model = model;
			Path = viewContainer.Path;
			Name = viewContainer.ViewName;
			DisplayString = viewContainer.NameAndStatus;
			ItemType = ProjectTreeItemType.View;
			ItemSubType = ProjectTreeItemSubType.ViewCombined;
			ItemStatus = ProjectTreeItemStatus.RunningOrStreaming;
		}
	}
	#endregion
}
