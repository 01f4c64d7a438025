using System.Linq;
using DilGui.Model;
using DilGui.Model.DataContainers;

namespace DilGui.ViewModel
{
    /// <summary>
    /// Tree node for one stored sample and cell property container. It shows a copy of its values
    /// and offers create, rename and cell-constant commands.
    /// </summary>
    public class SampleCellPropertyHeaderViewModel : ProjectTreeItem
    {
        #region Fields
        /// <summary>
        /// Reference to the main model
        /// </summary>
        private IMainModel _model;
        #endregion Fields

        #region Commands
        /// <summary>
        /// Gets the command for creating new sample and cell properties.
        /// </summary>
        public RelayCommand SampleCellPropertiesCommand { get; private set; }

        /// <summary>
        /// Gets the command for renaming a sample and cell property container.
        /// </summary>
        public RelayCommand RenameSampleCellPropertiesCommand { get; private set; }

        /// <summary>
        /// Gets the command to calculate a new cell constant.
        /// </summary>
        public RelayCommand CalcNewCellConstCommand { get; private set; }
        #endregion Commands

        #region Constructors
        /// <summary>
        /// Create a new instance of the SampleCellPropertyHeaderViewModel
        /// class.
        /// </summary>
        /// <param name="model">Reference to the main model</param>
        /// <param name="sampCellProp">Sample and cell property container</param>
        public SampleCellPropertyHeaderViewModel(IMainModel model, SampleCellPropContainer sampCellProp)
        {
            // Assigned first because the commands below bind to this instance.
            _model = model;

            // Commands
            SampleCellPropertiesCommand = new RelayCommand(_model.HandleNewSampleCellPropertiesActivate, AlwaysEnableThisCommand);
            RenameSampleCellPropertiesCommand = new RelayCommand(_model.HandleSampleCellPropRename, AlwaysEnableThisCommand);
            CalcNewCellConstCommand = new RelayCommand(_model.HandleCalcNewCellConstantActivate, AlwaysEnableThisCommand);

            // Path is the container's key. Name is the sample name, so two containers may share a
            // Name.
            ItemType = ProjectTreeItemType.SampleCellProperty;
            Path = sampCellProp.Path;
            Name = sampCellProp.SampleName;
            // The tree text comes from the container's NameAndPropString, not from SampleName
            // alone.
            DisplayString = sampCellProp.NameAndPropString;

            // Set properties from container
            SampleName = sampCellProp.SampleName;
            SampleComment = sampCellProp.SampleComment;
            SampleLength = sampCellProp.SampleLength_mm;
            RotatorAngle = sampCellProp.RotatorAngle_deg;
            SampleSlot = sampCellProp.SampleSlot;
            // Only "L" maps to "Left". Any other code, including null or lowercase "l", shows as
            // "Right". For example, "R" gives "Right" and "x" also gives "Right".
            SampleSlot = (sampCellProp.SampleSlot == "L") ? "Left" : "Right";
            CellSerialNum = sampCellProp.CellSerialNumber;
            ProbeSerialNum = sampCellProp.ProbeSerialNumber;
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets the sample name.
        /// </summary>
        public string SampleName { get; private set; }

        /// <summary>
        /// Gets the sample comment.
        /// </summary>
        public string SampleComment { get; private set; }

        /// <summary>
        /// Gets the sample length in millimeters.
        /// </summary>
        public double SampleLength { get; private set; }

        /// <summary>
        /// Gets the rotator angle in degrees.
        /// </summary>
        public double RotatorAngle { get; private set; }

        /// <summary>
        /// Gets the sample slot, "Left" or "Right".
        /// </summary>
        public string SampleSlot { get; private set; }

        /// <summary>
        /// Gets the serial number of the cell.
        /// </summary>
        public string CellSerialNum { get; private set; }

        /// <summary>
        /// Gets the serial number of the probe.
        /// </summary>
        public string ProbeSerialNum { get; private set; }
        #endregion Public Properties
    }
}
