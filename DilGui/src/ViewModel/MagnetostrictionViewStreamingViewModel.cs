/*
 * Simple tree entry for a magnetostriction view while it streams. The status is fixed at
 * RunningOrStreaming and there are no commands or .dat check.
 */
namespace DilGui.ViewModel {
	#region MagnetostrictionViewStreamingViewModel
	public class MagnetostrictionViewStreamingViewModel : ProjectTreeItem {

		private IMainModel _model;

		public MagnetostrictionViewStreamingViewModel(IMainModel model, DilGui.Model.MagnetostrictionViewContainer viewContainer) {
			_model = model;
			Path = viewContainer.Path;
			Name = viewContainer.ViewName;
			DisplayString = viewContainer.NameAndStatus;
			ItemType = ProjectTreeItemType.View;
			ItemSubType = ProjectTreeItemSubType.ViewMagnetostriction;
			ItemStatus = ProjectTreeItemStatus.RunningOrStreaming;
		}
	}
	#endregion
}
