/*
 * Builds a fixed project-tree header item labelled "Probes" that needs no model or container.
 */
namespace DilGui.ViewModel
{
    public class ProbeHeaderViewModel : ProjectTreeItem
    {
        public ProbeHeaderViewModel()
        {
            ItemType = ProjectTreeItemType.Header;
            // Path, Name and DisplayString all use the same constant label.
            Path = "Probes";
            Name = "Probes";
            DisplayString = "Probes";
        }
    }
}
