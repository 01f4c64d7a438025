using System;
using System.Linq;
using DilGui.Model.DataContainers;

namespace DilGui.ViewModel
{
    /// <summary>
    /// Tree node for an older probe calibration version. It differs from
    /// ProbeSerialNumberVersionViewModel only in ItemStatus.
    /// </summary>
    public class ProbeSerialNumberArchivedVersionViewModel : ProjectTreeItem
    {
        #region Fields
        /// <summary>
        /// Reference to the main model
        /// </summary>
        private IMainModel _model;
        #endregion Fields

        #region Commands
        /// <summary>
        /// Gets the command for editing an existing probe calibration.
        /// </summary>
        public RelayCommand EditProbeCalibrationCommand { get; private set; }
        #endregion Commands

        #region Constructors
        /// <summary>
        /// Create a new instance of the ProbeSerialNumberArchivedVersionViewModel
        /// class.
        /// </summary>
        /// <param name="model">Reference to the main model</param>
        /// <param name="probeCal">The probe calibration container</param>
        public ProbeSerialNumberArchivedVersionViewModel(IMainModel model, ProbeCalibrationContainer probeCal)
        {
            // Assigned first because the edit command below binds to this instance.
            _model = model;

            // Commands
            EditProbeCalibrationCommand = new RelayCommand(_model.HandleEditProbeCalibration, AlwaysEnableThisCommand);

            // This has the same ItemType as the current version node, so ItemStatus is what tells
            // the two apart.
            ItemType = ProjectTreeItemType.ProbeCalibration;
            Path = probeCal.Path;
            // Name is the calibration path rather than the serial number, so each version of one
            // probe gets a distinct name.
            Name = probeCal.Path;
            DisplayString = probeCal.DisplayInfo;
            // Marks this version as superseded. The current version uses IsCurrent instead.
            ItemStatus = ProjectTreeItemStatus.IsArchive;

            // Set properties from container
            SerialNumber = probeCal.SerialNumber;
            // These values are copied once. Later changes to the container are not reflected in
            // this node.
            ProbeCapacitance = probeCal.ProbeCapacitance;
            CreationTime = probeCal.CreationTime;
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets the probe serial number
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Gets the probe capacitance
        /// </summary>
        public double ProbeCapacitance { get; private set; }

        /// <summary>
        /// Gets the creation time
        /// </summary>
        public DateTime CreationTime { get; private set; }
        #endregion Public Properties
    }
}
