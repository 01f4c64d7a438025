/*
 * Tree entry for a continuous scan still being captured. It is built from a status container, and
 * the model maps that container back to its region.
 */
using DilGui.Model;
using DilGui.Model.DataContainers;
namespace DilGui.ViewModel {
	#region Continuous Scan Region Running ViewModel
	public class ContinuousScanRegionRunningViewModel : ProjectTreeItem {
		private IMainModel _model;
		public RelayCommand RawDilationViewCommand { get; private set; }
		public RelayCommand AbortMeasCommand { get; private set; }
		public MeasurementRegionContainer MeasScan { get; private set; }

		public ContinuousScanRegionRunningViewModel(IMainModel model, MeasurementStatusContainer measurementStatus) {
			_model = model;
			// The region must be resolved first because Path is read from it below.
			this.MeasScan = _model.GetMeasurementRegionFromMeasurementStatus(measurementStatus);
			RawDilationViewCommand = new RelayCommand(_model.HandleRawDilationView, AlwaysEnableThisCommand);
			AbortMeasCommand = new RelayCommand(_model.HandleAbortMeas, AlwaysEnableThisCommand);
			Path = MeasScan.Path;
			Name = measurementStatus.Name;
			// The capture status is shown in parentheses with an ellipsis, e.g. name "Scan1" and
			// status "Capturing" give "Scan1 (Capturing...)".
			DisplayString = measurementStatus.Name + " (" + measurementStatus.CaptureStatus + "...)";
			ItemType = ProjectTreeItemType.MeasurementScan;
			ItemStatus = ProjectTreeItemStatus.RunningOrStreaming;
			ItemSubType = ProjectTreeItemSubType.MeasScanContinuous;
			Comments = measurementStatus.Comment;
		}

		public string Comments { get; private set; }

	}
	#endregion
}
