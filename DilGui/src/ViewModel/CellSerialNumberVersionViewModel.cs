/*
 * Tree entry for the current version of a cell calibration. It copies the container's values,
 * marks the item IsCurrent and exposes an edit command.
 */
using DilGui.Model;
using DilGui.Model.DataContainers;
using System;
namespace DilGui.ViewModel {
	#region Cell Serial Number Version
	public class CellSerialNumberVersionViewModel : ProjectTreeItem {

		private IMainModel _model;
		public RelayCommand EditCellCalibrationCommand { get; private set; }
		// Info
		public string SerialNumber { get; private set; }
		public double CellConstant { get; private set; }
		public double CellCapacitance { get; private set; }
		public DateTime CreationTime { get; private set; }
		public string ThermTablePath { get; private set; }

		public CellSerialNumberVersionViewModel(IMainModel model, CellCalibrationContainer cellCal) {
			_model = model;
			// The command calls the model's HandleEditCellCalibration handler and passes
			// AlwaysEnableThisCommand as its enable check.
			EditCellCalibrationCommand = new RelayCommand(_model.HandleEditCellCalibration, AlwaysEnableThisCommand);
			ItemType = ProjectTreeItemType.CellCalibration;
			Path = cellCal.Path;
			// Name takes the calibration path, as in the archived entry, so it is unique per
			// version.
			Name = cellCal.Path;
			DisplayString = cellCal.DisplayInfo;
			ItemStatus = ProjectTreeItemStatus.IsCurrent;
			SerialNumber = cellCal.SerialNumber;
			CellConstant = cellCal.CellConstant;
			CellCapacitance = cellCal.CellCapacitance;
			CreationTime = cellCal.CreationTime;
			ThermTablePath = cellCal.ThermTablePath;
		}
	}
	#endregion
}
