using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DilGui.ViewModel
{
    /// <summary>
    ///     Represents an item in the project tree view.
    /// </summary>
    public class ProjectTreeItem : INotifyPropertyChanged
    {
        /// <summary>
        /// ItemType is not set in the constructor, so it defaults to Header, the first member.
        /// </summary>
        public enum ProjectTreeItemType
        {
            Header,
            ProjectTreeHeader = Header,
            SampleCellProperty,
            MeasurementScan,
            BaselineTable,
            View,
            CellSerialNumber,
            CellCalibration,
            ProbeSerialNumber,
            ProbeCalibration,
            StdRefTable,
        }

        public enum ProjectTreeItemSubType
        {
            NotApplicable,
            MeasScanVsT,
            MeasScanVsH,
            MeasScanContinuous,
            BaselineVsT,
            BaselineVsH,
            BaselinePending,
            ViewThermExp,
            ViewMagnetostriction,
            ViewRaw,
            ViewCombined
        }

        public enum ProjectTreeItemStatus
        {
            NotApplicable,
            Finished,
            RunningOrStreaming,
            BacklogProcessing,
            IsCurrent,
            IsArchive
        }

        /// <summary>
        /// Children starts as an empty collection rather than null, so tree bindings can enumerate
        /// it at once.
        /// </summary>
        public ProjectTreeItem()
        {
            IsExpanded = false;
            IsSelected = false;
            ItemSubType = ProjectTreeItemSubType.NotApplicable;
            ItemStatus = ProjectTreeItemStatus.NotApplicable;
            Children = new ObservableCollection<ProjectTreeItem>();
        }

        public bool IsExpanded { get; set; }

        public bool IsSelected { get; set; }

        public string DisplayString { get; set; } // Text that will display on the treeview (e.g. Background_2K_nothing_1.76deg).  This should correspond to the "name" plus any properties of that available. 

        public string Path { get; set; } // Full path to item (e.g. c:\Data\test002\temp_101.dat)

        public string Name { get; set; }  // base name (e.g. temp_101)  - This indexes the container within the model if relevant.

        public ProjectTreeItemType ItemType { get; set; }   // Category of this item

        public ProjectTreeItemSubType ItemSubType { get; set; }   // Sub-Category of this item

        public ProjectTreeItemStatus ItemStatus { get; set; }    // Status of this item

        public ObservableCollection<ProjectTreeItem> Children { get; set; }
        
        /// <summary>
        /// None of the auto-properties in this class raise this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Determines whether the client can handle this event
        /// </summary>
        public bool AlwaysEnableThisCommand (object obj)
        {
            // Used as the can-execute predicate for RelayCommand. It ignores its argument, so
            // every command using it is always enabled.
            return true;
        }
    }
}
