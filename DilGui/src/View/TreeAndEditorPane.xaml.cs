/*
 * Code-behind for a pane holding a project tree and a calibration tree bound to MainViewModel.
 * Each tree's selection change stores the selected ProjectTreeItem on the view model and swaps
 * that tree's ContextMenu for one of the menus kept in its Resources, chosen by item type,
 * subtype, status or header text. A right-button press first focuses the TreeViewItem under the
 * cursor, which selects it, so the menu is already switched by the time it opens. Double-clicks on
 * either tree pass that tree's current selection to the view model's
 * ProjectTreeItemDoubleClickCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DilGui.ViewModel;

namespace DilGui.View
{
    /// <summary>
    /// Interaction logic for TreeAndEditorPane.xaml
    /// </summary>
    public partial class TreeAndEditorPane : UserControl 
    {
        public TreeAndEditorPane() : base() 
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on each selection change of ProjectTree. The DataContext must be a MainViewModel:
        /// the as-cast yields null otherwise, and the next statement then throws.
        /// </summary>
        private void ProjectTree_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            MainViewModel theDataContext = this.DataContext as MainViewModel;

            // The direct cast requires every node in ProjectTree to be a ProjectTreeItem; a null
            // NewValue is stored as is, clearing the view model's selection.
            theDataContext.SelectedProjectTreeItem = (ProjectTreeItem)e.NewValue;

            if (theDataContext.SelectedProjectTreeItem == null)
            {
                // With no selection the ContextMenu is left as the previous selection set it.
                return;
            }

            // Branches only assign ProjectTree.ContextMenu. Any combination no case matches keeps
            // the menu from the previous selection rather than clearing it. A resource key that is
            // missing or not a ContextMenu makes the as-cast yield null, so the tree shows no
            // menu.
            switch (theDataContext.SelectedProjectTreeItem.ItemType)
            {
                case ProjectTreeItem.ProjectTreeItemType.Header:
                    // Header nodes are told apart by their visible text, so these strings must
                    // match the DisplayString the headers are built with; any other header keeps
                    // the earlier menu.
                    switch (theDataContext.SelectedProjectTreeItem.DisplayString)
                    {
                        case "Measurement Data":
                            ProjectTree.ContextMenu = ProjectTree.Resources["MeasurementDataHeaderRightClick"] as ContextMenu;
                            break;

                        case "Baseline Tables":
                            ProjectTree.ContextMenu = ProjectTree.Resources["BaselineTableHeaderRightClick"] as ContextMenu;
                            break;

                        case "Views":
                            ProjectTree.ContextMenu = ProjectTree.Resources["ViewHeaderRightClick"] as ContextMenu;
                            break;
                    }
                    break;

                case ProjectTreeItem.ProjectTreeItemType.SampleCellProperty:
                    ProjectTree.ContextMenu = ProjectTree.Resources["SamplePropertiesRightClick"] as ContextMenu;
                    break;

                case ProjectTreeItem.ProjectTreeItemType.MeasurementScan:
                    // Scans pick a running or a stopped menu per scan kind. For example, a
                    // MeasScanVsH item with status Finished gets FieldScanNotRunningRightClick,
                    // while the same item in RunningOrStreaming gets FieldScanRunningRightClick.
                    switch (theDataContext.SelectedProjectTreeItem.ItemStatus)
                    {
                        case ProjectTreeItem.ProjectTreeItemStatus.RunningOrStreaming:

                            switch (theDataContext.SelectedProjectTreeItem.ItemSubType)
                            {
                                case ProjectTreeItem.ProjectTreeItemSubType.MeasScanVsT:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "TemperatureScanRunningRightClick"] as ContextMenu;
                                    break;

                                case ProjectTreeItem.ProjectTreeItemSubType.MeasScanVsH:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "FieldScanRunningRightClick"] as ContextMenu;
                                    break;

                                case ProjectTreeItem.ProjectTreeItemSubType.MeasScanContinuous:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "ContinuousScanRunningRightClick"] as ContextMenu;
                                    break;
                            }
                            break;

                        // NotApplicable and BacklogProcessing share the stopped menus with
                        // Finished, so a scan still working through its backlog is offered the
                        // not-running actions.
                        case ProjectTreeItem.ProjectTreeItemStatus.NotApplicable:
                        case ProjectTreeItem.ProjectTreeItemStatus.Finished:
                        case ProjectTreeItem.ProjectTreeItemStatus.BacklogProcessing:

                            switch (theDataContext.SelectedProjectTreeItem.ItemSubType)
                            {
                                case ProjectTreeItem.ProjectTreeItemSubType.MeasScanVsT:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "TemperatureScanNotRunningRightClick"] as ContextMenu;
                                    break;

                                case ProjectTreeItem.ProjectTreeItemSubType.MeasScanVsH:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "FieldScanNotRunningRightClick"] as ContextMenu;
                                    break;

                                case ProjectTreeItem.ProjectTreeItemSubType.MeasScanContinuous:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "ContinuousScanNotRunningRightClick"] as ContextMenu;
                                    break;
                            }
                            break;
                    }
                    break;

                // Baseline tables choose by subtype alone; their status is not read.
                case ProjectTreeItem.ProjectTreeItemType.BaselineTable:

                    switch (theDataContext.SelectedProjectTreeItem.ItemSubType)
                    {
                        case ProjectTreeItem.ProjectTreeItemSubType.BaselineVsT:
                            ProjectTree.ContextMenu = ProjectTree.Resources[
                                "BaselineTableVsTRightClick"] as ContextMenu;
                            break;

                        case ProjectTreeItem.ProjectTreeItemSubType.BaselineVsH:
                            ProjectTree.ContextMenu = ProjectTree.Resources[
                                "BaselineTableVsHRightClick"] as ContextMenu;
                            break;

                        case ProjectTreeItem.ProjectTreeItemSubType.BaselinePending:
                            // A pending baseline table gets no context menu at all, so
                            // right-clicking it offers nothing.
                            ProjectTree.ContextMenu = null;
                            break;
                    }
                    break;

                // Each view subtype has a streaming and a not-streaming menu chosen by status.
                // Unlike scans, NotApplicable is not listed here, so a view with that status keeps
                // whatever menu the prior selection left.
                case ProjectTreeItem.ProjectTreeItemType.View:
                    switch (theDataContext.SelectedProjectTreeItem.ItemSubType)
                    {
                        case ProjectTreeItem.ProjectTreeItemSubType.ViewThermExp:

                            switch (theDataContext.SelectedProjectTreeItem.ItemStatus)
                            {
                                case ProjectTreeItem.ProjectTreeItemStatus.RunningOrStreaming:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "ThermExpViewStreamingRightClick"] as ContextMenu;
                                    break;

                                case ProjectTreeItem.ProjectTreeItemStatus.Finished:
                                case ProjectTreeItem.ProjectTreeItemStatus.BacklogProcessing:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "ThermExpViewNotStreamingRightClick"] as ContextMenu;
                                    break;
                            }
                            break;

                        case ProjectTreeItem.ProjectTreeItemSubType.ViewMagnetostriction:

                            switch (theDataContext.SelectedProjectTreeItem.ItemStatus)
                            {
                                case ProjectTreeItem.ProjectTreeItemStatus.RunningOrStreaming:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "MagnetostrictionViewStreamingRightClick"] as ContextMenu;
                                    break;

                                case ProjectTreeItem.ProjectTreeItemStatus.Finished:
                                case ProjectTreeItem.ProjectTreeItemStatus.BacklogProcessing:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "MagnetostrictionViewNotStreamingRightClick"] as ContextMenu;
                                    break;
                            }
                            break;

                        case ProjectTreeItem.ProjectTreeItemSubType.ViewRaw:

                            switch (theDataContext.SelectedProjectTreeItem.ItemStatus)
                            {
                                case ProjectTreeItem.ProjectTreeItemStatus.RunningOrStreaming:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "RawDilationViewStreamingRightClick"] as ContextMenu;
                                    break;

                                case ProjectTreeItem.ProjectTreeItemStatus.Finished:
                                case ProjectTreeItem.ProjectTreeItemStatus.BacklogProcessing:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "RawDilationViewNotStreamingRightClick"] as ContextMenu;
                                    break;
                            }
                            break;

                        case ProjectTreeItem.ProjectTreeItemSubType.ViewCombined:

                            switch (theDataContext.SelectedProjectTreeItem.ItemStatus)
                            {
                                case ProjectTreeItem.ProjectTreeItemStatus.RunningOrStreaming:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "CombinedViewStreamingRightClick"] as ContextMenu;
                                    break;

                                case ProjectTreeItem.ProjectTreeItemStatus.Finished:
                                case ProjectTreeItem.ProjectTreeItemStatus.BacklogProcessing:
                                    ProjectTree.ContextMenu = ProjectTree.Resources[
                                        "CombinedViewNotStreamingRightClick"] as ContextMenu;
                                    break;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same scheme as the project tree, applied to CalibrationTree and
        /// SelectedCalibrationTreeItem, with menus taken from CalibrationTree.Resources.
        /// </summary>
        private void CalibrationTree_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The SelectedProjectTreeItemHelper element is given the new node before the null
            // check, so it is emptied too when the selection clears.
            this.SelectedProjectTreeItemHelper.Content = e.NewValue;
            MainViewModel theDataContext = this.DataContext as MainViewModel;

            theDataContext.SelectedCalibrationTreeItem = (ProjectTreeItem) e.NewValue;

            if (theDataContext.SelectedCalibrationTreeItem == null)
            {
                return;
            }

            switch (theDataContext.SelectedCalibrationTreeItem.ItemType)
            {
                // Each of the four known calibration headers removes the menu; a header with other
                // text keeps the previous one.
                case ProjectTreeItem.ProjectTreeItemType.Header:
                    switch (theDataContext.SelectedCalibrationTreeItem.DisplayString)
                    {
                        case "Calibrations":
                            CalibrationTree.ContextMenu = null;
                            break;

                        case "Cells":
                            CalibrationTree.ContextMenu = null;
                            break;

                        case "Probes":
                            CalibrationTree.ContextMenu = null;
                            break;

                        case "Standard Reference Data":
                            CalibrationTree.ContextMenu = null;
                            break;
                    }
                    break;

                case ProjectTreeItem.ProjectTreeItemType.CellSerialNumber:
                    CalibrationTree.ContextMenu = CalibrationTree.Resources["CellSerialNumberRightClick"] as ContextMenu;
                    break;

                case ProjectTreeItem.ProjectTreeItemType.CellCalibration:

                    // Cell and probe calibration versions get different menus depending on whether
                    // they are the current version or an archived one; any other status keeps the
                    // earlier menu.
                    switch (theDataContext.SelectedCalibrationTreeItem.ItemStatus)
                    {
                        case ProjectTreeItem.ProjectTreeItemStatus.IsCurrent:
                            CalibrationTree.ContextMenu = CalibrationTree.Resources[
                                "CellCurrentVersionRightClick"] as ContextMenu;
                            break;

                        case ProjectTreeItem.ProjectTreeItemStatus.IsArchive:
                            CalibrationTree.ContextMenu = CalibrationTree.Resources[
                                "CellArchiveVersionRightClick"] as ContextMenu;
                            break;
                    }
                    break;

                case ProjectTreeItem.ProjectTreeItemType.ProbeSerialNumber:
                    CalibrationTree.ContextMenu = CalibrationTree.Resources[
                        "ProbeSerialNumberRightClick"] as ContextMenu;
                    break;

                case ProjectTreeItem.ProjectTreeItemType.ProbeCalibration:

                    switch (theDataContext.SelectedCalibrationTreeItem.ItemStatus)
                    {
                        case ProjectTreeItem.ProjectTreeItemStatus.IsCurrent:
                            CalibrationTree.ContextMenu = CalibrationTree.Resources[
                                "ProbeCurrentVersionRightClick"] as ContextMenu;
                            break;

                        case ProjectTreeItem.ProjectTreeItemStatus.IsArchive:
                            CalibrationTree.ContextMenu = CalibrationTree.Resources[
                                "ProbeArchiveVersionRightClick"] as ContextMenu;
                            break;
                    }
                    break;

                case ProjectTreeItem.ProjectTreeItemType.StdRefTable:
                    CalibrationTree.ContextMenu = CalibrationTree.Resources["StdRefTableRightClick"] as ContextMenu;
                    break;
            }
        }

        /// <summary>
        /// Handles double-clicks from items of both trees and hands the selected item of the tree
        /// that was clicked to ProjectTreeItemDoubleClickCommand.
        /// </summary>
        private void OnItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Ancestor TreeViewItems of a double-clicked child raise the same double-click;
            // skipping items that are not selected keeps the command from running once per level.
            // A sender that is not a TreeViewItem passes through.
            if (sender is TreeViewItem && ((TreeViewItem) sender).IsSelected == false)
            {
                return;
            }

            // Both trees use this handler: an item of CalibrationTree passes that tree's selection.
            MainViewModel theDataContext = this.DataContext as MainViewModel;
            // Any sender outside CalibrationTree, such as a ProjectTree item, falls back to the
            // project selection.
            ProjectTreeItem selectedItem = CalibrationTree.IsAncestorOf((DependencyObject) sender)
                ? theDataContext.SelectedCalibrationTreeItem : theDataContext.SelectedProjectTreeItem;

            // A double-click before any item of that tree is selected does nothing.
            if (selectedItem == null)
            {
                return;
            }

            // CanExecute is asked with null while Execute gets the item, so the command's
            // enablement cannot depend on which item is passed.
            if (theDataContext.ProjectTreeItemDoubleClickCommand.CanExecute(null))
            {
                theDataContext.ProjectTreeItemDoubleClickCommand.Execute(selectedItem);
            }
        }

        /// <summary>
        /// A right-click does not select a TreeViewItem by default. Giving the item under the
        /// cursor keyboard focus selects it, which runs the SelectedItemChanged handlers above and
        /// swaps in that item's ContextMenu before the menu opens on button release.
        /// </summary>
        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element hit, such as a text block in the item
            // template, so the search walks up to the owning item.
            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            // A press on empty tree space finds no item: focus, selection and the event are left
            // alone, and the current ContextMenu stays.
            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                // Marking the preview handled stops the press from routing further once the item
                // has been selected.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Climbs parent links of the visual tree from source, returning source itself if it is
        /// already a TreeViewItem, the nearest TreeViewItem ancestor otherwise, or null when the
        /// root is reached without one.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            return source as TreeViewItem;
        }

    }
}
