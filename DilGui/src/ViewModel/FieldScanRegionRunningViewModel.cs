/*
 * Tree entry for a field-swept scan still being captured. It is built from a status container
 * mapped back to its region, with magnetostriction, raw dilation and abort commands.
 */
using DilGui.Model.DataContainers;
namespace DilGui.ViewModel {
	#region Field Scan Region Running ViewModel
	public class FieldScanRegionRunningViewModel : ProjectTreeItem {
		private IMainModel _model;
		public RelayCommand MagnetostrictionViewCommand { get; private set; }
		public RelayCommand RawDilationViewCommand { get; private set; }
		public RelayCommand AbortMeasCommand { get; private set; }
		public Model.MeasurementRegionContainer MeasScan { get; private set; }

		public FieldScanRegionRunningViewModel(IMainModel model, MeasurementStatusContainer measurementStatus) {
			_model = model;
			// The region must be resolved before Path is set from MeasScan.
			this.MeasScan = _model.GetMeasurementRegionFromMeasurementStatus(measurementStatus);
			MagnetostrictionViewCommand = new RelayCommand(_model.HandleMagnetostrictionView, AlwaysEnableThisCommand);
			RawDilationViewCommand = new RelayCommand(_model.HandleRawDilationView, AlwaysEnableThisCommand);
			AbortMeasCommand = new RelayCommand(_model.HandleAbortMeas, AlwaysEnableThisCommand);
			Path = MeasScan.Path;
			Name = measurementStatus.Name;
			// Shows the name with the capture status in parentheses, e.g. "Scan2" and "Sweeping"
			// give "Scan2 (Sweeping...)".
			DisplayString = measurementStatus.Name + " (" + measurementStatus.CaptureStatus + "...)";
			ItemType = ProjectTreeItemType.MeasurementScan;
			ItemStatus = ProjectTreeItemStatus.RunningOrStreaming;
			ItemSubType = ProjectTreeItemSubType.MeasScanVsH;
			Comments = measurementStatus.Comment;
		}

		public string Comments { get; private set; }
	}
	#endregion
}
