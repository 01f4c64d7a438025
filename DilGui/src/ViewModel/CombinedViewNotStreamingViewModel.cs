/*
 * Tree entry for a finished combined view that merges other views. The base constructor does the
 * shared setup; this constructor then wires the view commands to model handlers. It also lists the
 * names of the merged views and records whether the view streams.
 */
using DilGui.Model;
using DilGui.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DilGui.ViewModel {

	#region CombinedViewNotStreamingViewModel
	public class CombinedViewNotStreamingViewModel : BaseViewViewModel {
		public RelayCommand OpenViewGraphCommand { get; private set; }
		public RelayCommand GenerateViewCommand { get; private set; }
		public RelayCommand MergeViewCommand { get; set; }
		public RelayCommand RenameViewCommand { get; set; }
		public RelayCommand ExportViewToCommand { get; set; }
		public string SelectedViews { get; private set; }
		public bool IsStreamingView { get; private set; }

		public CombinedViewNotStreamingViewModel(IMainModel model, MergedViewContainer viewContainer)
			: base(model, viewContainer) {
			_model = model;
			OpenViewGraphCommand = new RelayCommand(_model.HandleOpenViewGraph, AlwaysEnableThisCommand);
			GenerateViewCommand = new RelayCommand(_model.HandleGenerateView, AlwaysEnableThisCommand);
			MergeViewCommand = new RelayCommand(_model.HandleMergeView, AlwaysEnableThisCommand);
			RenameViewCommand = new RelayCommand(_model.HandleRenameView, AlwaysEnableThisCommand);
			ExportViewToCommand = new RelayCommand(_model.HandleExportViewTo, AlwaysEnableThisCommand);
			ItemSubType = ProjectTreeItemSubType.ViewCombined;
			// Only the path of each ViewPathParams entry is used; each path is resolved to a view
			// name by CreateSelectedViewsString.
			SelectedViews = CreateSelectedViewsString(viewContainer.ViewPathParams.Select(mergeDat => mergeDat.Path).ToArray());
			// A non-empty StreamDataAfterThisPoint on the container is what marks the view as
			// streaming.
			IsStreamingView = !string.IsNullOrEmpty(viewContainer.StreamDataAfterThisPoint);
		}

		/// <summary>
		/// Resolves each view path through the model's GetViewProperties and joins the ViewName
		/// values with newlines, e.g. two paths give "ViewA\nViewB". A null or empty array gives
		/// "".
		/// </summary>
		private string CreateSelectedViewsString(string[] viewPaths) {
			string selectedViewsString = "";
			if (viewPaths != null) {
				List<string> selectedViewPathList = viewPaths.ToList<string>();
				bool first = true;
				foreach (String viewPath in selectedViewPathList) {
					BaseViewContainer view = _model.GetViewProperties(viewPath);
					if (first) {
						selectedViewsString = view.ViewName;
						first = false;
					} else {
						selectedViewsString += "\n" + view.ViewName;
					}
				}
			}
			return selectedViewsString;
		}
	}
	#endregion
}
