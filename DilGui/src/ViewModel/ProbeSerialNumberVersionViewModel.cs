using System;
using System.Linq;
using DilGui.Model.DataContainers;

namespace DilGui.ViewModel
{
    /// <summary>
    /// Tree node for the current probe calibration version. It is built like the archived node but
    /// flagged IsCurrent.
    /// </summary>
    public class ProbeSerialNumberVersionViewModel : ProjectTreeItem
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
        /// Create a new instance of the ProbeSerialNumberVersionViewModel
        /// class.
        /// </summary>
        /// <param name="model">Reference to the main model</param>
        /// <param name="probeCal">The probe calibration container</param>
        public ProbeSerialNumberVersionViewModel(IMainModel model, ProbeCalibrationContainer probeCal)
        {
            // Assigned first because the edit command below binds to this instance.
            _model = model;

            // Commands
            EditProbeCalibrationCommand = new RelayCommand(_model.HandleEditProbeCalibration, AlwaysEnableThisCommand);

            // This is the same ItemType as the archived version node. ItemStatus separates them.
            ItemType = ProjectTreeItemType.ProbeCalibration;
            Path = probeCal.Path;
            // Name is the calibration path, which is unique per version. The serial-number node
            // uses the serial instead.
            Name = probeCal.Path;
            DisplayString = probeCal.DisplayInfo;
            // Only the current version carries IsCurrent. Older ones are built as
            // ProbeSerialNumberArchivedVersionViewModel.
            ItemStatus = ProjectTreeItemStatus.IsCurrent;

            // Set properties from container
            SerialNumber = probeCal.SerialNumber;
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
