/*
 * Tree entry for a finished continuous scan region. It keeps the region container as MeasScan and
 * copies its comments plus its start and end temperature and field. It exposes commands for the
 * raw dilation view and for editing scan properties.
 */
using DilGui.Model;
namespace DilGui.ViewModel {
	#region Continuous Scan Region Not Running ViewModel
	public class ContinuousScanRegionNotRunningViewModel : ProjectTreeItem {
		private IMainModel _model;
		public RelayCommand RawDilationViewCommand { get; private set; }
		public RelayCommand EditMeasScanPropsCommand { get; set; }
		public MeasurementRegionContainer MeasScan { get; private set; }

		public ContinuousScanRegionNotRunningViewModel(IMainModel model, MeasurementRegionContainer measurementRegion) {
			_model = model;
			this.MeasScan = measurementRegion;
			// Both commands route to model handlers and pass AlwaysEnableThisCommand as the enable
			// check.
			RawDilationViewCommand = new RelayCommand(_model.HandleRawDilationView, AlwaysEnableThisCommand);
			EditMeasScanPropsCommand = new RelayCommand(_model.HandleEditMeasScanProps, AlwaysEnableThisCommand);
			Path = measurementRegion.Path;
			Name = measurementRegion.MeasurementRegionName;
			// The display text comes from NameAndPropString, the same text the view entries use
			// when they list their selected scans.
			DisplayString = measurementRegion.NameAndPropString;
			ItemType = ProjectTreeItemType.MeasurementScan;
			ItemSubType = ProjectTreeItemSubType.MeasScanContinuous;
			ItemStatus = ProjectTreeItemStatus.Finished;
			Comments = measurementRegion.Comments;
			StartTemperature = measurementRegion.StartTemperature;
			EndTemperature = measurementRegion.EndTemperature;
			StartField = measurementRegion.StartField;
			EndField = measurementRegion.EndField;
		}

		public string Comments { get; private set; }
		public double StartTemperature { get; private set; }
		public double EndTemperature { get; private set; }
		public double StartField { get; private set; }
		public double EndField { get; private set; }

	}
	#endregion
}
