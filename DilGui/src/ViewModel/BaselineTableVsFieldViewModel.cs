/*
 * Tree entry for a completed baseline table taken against field, holding its temperature and the
 * names of the scans it was built from.
 */
using DilGui.Model;

namespace DilGui.ViewModel {
	#region BaselineTableVsFieldViewModel
	public sealed class BaselineTableVsFieldViewModel : TreeViewModels.BaseBaselineTableCompletedViewModel {

		public double Temperature { get; private set; }

		public BaselineTableVsFieldViewModel(IMainModel model, BaselineTableContainer baselineTableContainer) : base(model, baselineTableContainer) {
			ItemSubType = ProjectTreeItemSubType.BaselineVsH;
			Temperature = baselineTableContainer.Temperature;
			// Runs after the base constructor, so _model is already set when the scan paths are
			// looked up.
			SelectedMeasurementScans = CreateSelectedMeasScanString(baselineTableContainer.measurementRegionID);
		}
	}
	#endregion
}
