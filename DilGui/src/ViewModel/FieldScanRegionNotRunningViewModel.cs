/*
 * Tree entry for a finished field-swept scan region. It offers magnetostriction, raw dilation and
 * property-edit commands and copies the field range, one temperature and the comments.
 */
using DilGui.Model;

namespace DilGui.ViewModel {
	#region Field Scan Region Not Running ViewModel
	public class FieldScanRegionNotRunningViewModel : ProjectTreeItem {

		private IMainModel _model;
		public RelayCommand MagnetostrictionViewCommand { get; private set; }
		public RelayCommand RawDilationViewCommand { get; private set; }
		public RelayCommand EditMeasScanPropsCommand { get; set; }
		public MeasurementRegionContainer MeasScan { get; private set; }

		public FieldScanRegionNotRunningViewModel(IMainModel model, MeasurementRegionContainer measurementRegion) {
			_model = model;
			this.MeasScan = measurementRegion;
			// Each command is bound to the matching model handler and passes
			// AlwaysEnableThisCommand as its enable check.
			MagnetostrictionViewCommand = new RelayCommand(_model.HandleMagnetostrictionView, AlwaysEnableThisCommand);
			RawDilationViewCommand = new RelayCommand(_model.HandleRawDilationView, AlwaysEnableThisCommand);
			EditMeasScanPropsCommand = new RelayCommand(_model.HandleEditMeasScanProps, AlwaysEnableThisCommand);
			Path = measurementRegion.Path;
			Name = measurementRegion.MeasurementRegionName;
			DisplayString = measurementRegion.NameAndPropString;
			ItemType = ProjectTreeItemType.MeasurementScan;
			ItemSubType = ProjectTreeItemSubType.MeasScanVsH;
			ItemStatus = ProjectTreeItemStatus.Finished;
			Comments = measurementRegion.Comments;
			StartField = measurementRegion.StartField;
			EndField = measurementRegion.EndField;
			// The single Temperature takes the region's StartTemperature; EndTemperature is not
			// read here.
			Temperature = measurementRegion.StartTemperature;
		}

		public string Comments { get; private set; }
		public double StartField { get; private set; }
		public double EndField { get; private set; }
		public double Temperature { get; private set; }

	}
	#endregion
}
