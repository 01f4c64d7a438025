/*
 * Tree entry for a completed baseline table taken against temperature. It holds the field, a
 * readable name for its standard reference table, and the names of the scans it was built from.
 */
using DilGui.Model;
using System;

namespace DilGui.ViewModel {
	#region BaselineTableVsTemperatureViewModel
	public sealed class BaselineTableVsTemperatureViewModel : TreeViewModels.BaseBaselineTableCompletedViewModel {

		public double Field { get; private set; }
		public String StdRefDataDisplayString { get; private set; }

		public BaselineTableVsTemperatureViewModel(IMainModel model, BaselineTableContainer baselineTableContainer) : base(model, baselineTableContainer) {
			ItemSubType = ProjectTreeItemSubType.BaselineVsT;
			Field = baselineTableContainer.Field;
			// With no standard reference path the text is "None" and no lookup is made. Otherwise
			// the model resolves the path and its NameAndPropString is shown.
			if (string.IsNullOrEmpty(baselineTableContainer.StandardReferencePath)) {
				StdRefDataDisplayString = "None";
			} else {
				StdRefTableContainer stdRefTable = _model.GetStdRefTable(baselineTableContainer.StandardReferencePath);
				StdRefDataDisplayString = stdRefTable.NameAndPropString;
			}
			SelectedMeasurementScans = CreateSelectedMeasScanString(baselineTableContainer.measurementRegionID);
		}
	}
	#endregion
}
