/*
 * Tree entry for a cell keyed by serial number, built from its current calibration container and
 * offering the same edit command.
 */
using System;
using DilGui.Model;
using DilGui.Model.DataContainers;

namespace DilGui.ViewModel {
	#region Cell Serial Number
	public class CellSerialNumberViewModel : ProjectTreeItem {

		private IMainModel _model;
		public RelayCommand EditCellCalibrationCommand { get; private set; }

		public string SerialNumber { get; private set; }
		public double CellConstant { get; private set; }
		public double CellCapacitance { get; private set; }
		public DateTime CreationTime { get; private set; }
		public string ThermTablePath { get; private set; }


		public CellSerialNumberViewModel(IMainModel model, CellCalibrationContainer currCellCal) {
			_model = model;
			EditCellCalibrationCommand = new RelayCommand(_model.HandleEditCellCalibration, AlwaysEnableThisCommand);
			ItemType = ProjectTreeItemType.CellSerialNumber;
			Path = currCellCal.Path;
			// Unlike the version entries, name and display text are the serial number while Path
			// stays the calibration path. No ItemStatus is assigned.
			Name = currCellCal.SerialNumber;
			DisplayString = currCellCal.SerialNumber;
			SerialNumber = currCellCal.SerialNumber;
			CellConstant = currCellCal.CellConstant;
			CellCapacitance = currCellCal.CellCapacitance;
			CreationTime = currCellCal.CreationTime;
			ThermTablePath = currCellCal.ThermTablePath;

		}
	}
	#endregion
}
