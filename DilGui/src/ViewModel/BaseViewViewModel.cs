/*
 * Turns a view's stored description into a project-tree entry that the concrete view types share.
 * The constructor copies path, name and display text from a BaseViewContainer and derives a status
 * from its run-status text. CreateSelectedMeasScanString converts stored scan paths into readable
 * text, which subclasses assign to SelectedMeasurementScans.
 */
using DilGui.Model;
using DilGui.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DilGui.ViewModel {
	#region Base View ViewModel
	public abstract class BaseViewViewModel : ProjectTreeItem {

		protected IMainModel _model;
		public String SelectedMeasurementScans { get; protected set; }
		public String StreamDataAfterThisPoint { get; protected set; }
		public String CellCalVersion { get; protected set; }
		public String ProbeCalVersion { get; protected set; }

		protected BaseViewViewModel(IMainModel model, BaseViewContainer viewContainer) {
			_model = model;
			Path = viewContainer.Path;
			Name = viewContainer.ViewName;
			DisplayString = viewContainer.NameAndStatus;
			ItemType = ProjectTreeItemType.View;
			// RunStatus is matched case-insensitively because it is upper-cased first. Only text
			// containing BACKLOG gives BacklogProcessing; empty text or any other text counts as
			// Finished.
			if (string.IsNullOrEmpty(viewContainer.RunStatus)) {
				ItemStatus = ProjectTreeItemStatus.Finished;
			} else if (viewContainer.RunStatus.ToUpper().Contains("BACKLOG")) {
				ItemStatus = ProjectTreeItemStatus.BacklogProcessing;
			} else {
				ItemStatus = ProjectTreeItemStatus.Finished;
			}
			// A missing .dat file adds a trailing asterisk to the display text, e.g. "View1"
			// becomes "View1 *". This is skipped while the run status reports starting, backlog or
			// paused.
			if (_model.CheckIfViewDatFileExists(Path) == false) {
				if (string.IsNullOrEmpty(viewContainer.RunStatus) || (!viewContainer.RunStatus.ToUpper().Contains("STARTING") && !viewContainer.RunStatus.ToUpper().Contains("BACKLOG") && !viewContainer.RunStatus.ToUpper().Contains("PAUSED"))) {
					DisplayString += " *";
				}
			}
			// if .dat file exists there is nothing to do, otherwise we need to modify the DisplayString
		}

		/// <summary>
		/// Looks up each path through the model and joins the NameAndPropString values with
		/// newlines, so two paths give "A\nB". A null or empty array gives "".
		/// </summary>
		public string CreateSelectedMeasScanString(string[] measScans) {
			string selectedMeasScansString = "";
			if (measScans != null) {
				List<string> selectedMeasScansStringList = measScans.ToList<string>();
				bool first = true;
				foreach (String measScanPath in selectedMeasScansStringList) {
					MeasurementRegionContainer measScan = _model.GetMeasurementRegion(measScanPath);
					if (first) {
						selectedMeasScansString = measScan.NameAndPropString;
						first = false;
					} else {
						selectedMeasScansString += "\n" + measScan.NameAndPropString;
					}
				}
			}
			return selectedMeasScansString;
		}
	}
	#endregion
}
