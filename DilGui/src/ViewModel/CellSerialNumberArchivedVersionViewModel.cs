/*
 * Read-only tree entry for an archived cell calibration. It copies the container's values and
 * marks the item IsArchive.
 */
using DilGui.Model.DataContainers;
using System;
namespace DilGui.ViewModel {
	#region Cell Serial Number Archive Version
	public class CellSerialNumberArchivedVersionViewModel : ProjectTreeItem {

		public string SerialNumber { get; private set; }
		public double CellConstant { get; private set; }
		public double CellCapacitance { get; private set; }
		public DateTime CreationTime { get; private set; }
		public string ThermTablePath { get; private set; }

		public CellSerialNumberArchivedVersionViewModel(CellCalibrationContainer cellCal) {
			ItemType = ProjectTreeItemType.CellCalibration;
			Path = cellCal.Path;
			// The path, not the serial number, serves as the name, so separate versions of one
			// serial number stay distinct.
			Name = cellCal.Path;
			DisplayString = cellCal.DisplayInfo;
			ItemStatus = ProjectTreeItemStatus.IsArchive;
			SerialNumber = cellCal.SerialNumber;
			CellConstant = cellCal.CellConstant;
			CellCapacitance = cellCal.CellCapacitance;
			CreationTime = cellCal.CreationTime;
			ThermTablePath = cellCal.ThermTablePath;
		}
	}
	#endregion
}
