/*
 * Tree entry for a finished magnetostriction view. The base constructor handles path, status and
 * the .dat marker. This constructor then binds the view commands and turns stored identifiers into
 * readable text: the analysis type, the scan names, the baseline table and the calibration
 * versions.
 */
using DilGui.Model;
using DilGui.ViewModel;

namespace DilGui.ViewModel {
	#region MagnetostrictionViewNotStreamingViewModel
	public sealed class MagnetostrictionViewNotStreamingViewModel : BaseViewViewModel {

		public RelayCommand OpenViewGraphCommand { get; private set; }
		public RelayCommand GenerateViewCommand { get; private set; }
		public RelayCommand MagnetostrictionViewCommand { get; set; }
		public RelayCommand RenameViewCommand { get; set; }
		public RelayCommand ExportViewToCommand { get; set; }

		public string AnalysisType { get; private set; }
		public string BaselineTable { get; private set; }
		public double FieldSlopeAvg { get; private set; }
		public double DilationAvgAndOutputInterval { get; private set; }

		public MagnetostrictionViewNotStreamingViewModel(IMainModel model, MagnetostrictionViewContainer viewContainer)
			: base(model, viewContainer) {
			// _model here is the field set by the base constructor, which runs before this body.
			OpenViewGraphCommand = new RelayCommand(_model.HandleOpenViewGraph, AlwaysEnableThisCommand);
			GenerateViewCommand = new RelayCommand(_model.HandleGenerateView, AlwaysEnableThisCommand);
			MagnetostrictionViewCommand = new RelayCommand(_model.HandleMagnetostrictionView, AlwaysEnableThisCommand);
			RenameViewCommand = new RelayCommand(_model.HandleRenameView, AlwaysEnableThisCommand);
			ExportViewToCommand = new RelayCommand(_model.HandleExportViewTo, AlwaysEnableThisCommand);
			ItemSubType = ProjectTreeItemSubType.ViewMagnetostriction;
			// Only Absolute and Relative are mapped; for any other value AnalysisType keeps its
			// default null.
			switch (viewContainer.MagstrictAnalysisType) {
				case DilGui.Model.MagnetostrictionViewContainer.MagnetostrictionAnalysisType.Absolute:
					AnalysisType = "Absolute Magnetostriction";
					break;
				case DilGui.Model.MagnetostrictionViewContainer.MagnetostrictionAnalysisType.Relative:
					AnalysisType = "Relative Magnetostriction";
					break;
			}
			SelectedMeasurementScans = CreateSelectedMeasScanString(viewContainer.SelectedMeasurementScans);
			StreamDataAfterThisPoint = viewContainer.StreamDataAfterThisPoint;
			// An empty baseline table reference gives "" without a lookup. Otherwise the model
			// resolves it to its NameAndPropString.
			BaselineTable = string.IsNullOrEmpty(viewContainer.BaselineTable) ? "" : _model.GetBaselineTable(viewContainer.BaselineTable).NameAndPropString;
			FieldSlopeAvg = viewContainer.FieldSlopeAvg;
			DilationAvgAndOutputInterval = viewContainer.DilationAvgAndOutputInterval;
			// Both calibration versions are resolved through the model and shown by their
			// DisplayInfo.
			CellCalVersion = _model.GetCellCalibrationVersion(viewContainer.CellCalibrationVersion).DisplayInfo;
			ProbeCalVersion = _model.GetProbeCalibrationVersion(viewContainer.ProbeCalibrationVersion).DisplayInfo;
		}
	}
	#endregion
}
