using System;
using System.Linq;
using DilGui.Model.DataContainers;

namespace DilGui.ViewModel
{
    /// <summary>
    /// Tree node grouping a probe by serial number. It still offers the edit command and shows
    /// values from the container it was built from.
    /// </summary>
    public class ProbeSerialNumberViewModel : ProjectTreeItem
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
        /// Create a new instance of the ProbeSerialNumberViewModel
        /// class.
        /// </summary>
        /// <param name="model">Reference to the main model</param>
        /// <param name="probeCal">The probe calibration container</param>
        public ProbeSerialNumberViewModel(IMainModel model, ProbeCalibrationContainer probeCal)
        {
            // Assigned first because the edit command below binds to this instance.
            _model = model;

            // Commands
            EditProbeCalibrationCommand = new RelayCommand(_model.HandleEditProbeCalibration, AlwaysEnableThisCommand);

            // ItemType is ProbeSerialNumber rather than ProbeCalibration, which separates this
            // grouping node from its version nodes.
            ItemType = ProjectTreeItemType.ProbeSerialNumber;
            Path = probeCal.Path;
            // Name and DisplayString are both the serial number. Path still comes from the
            // calibration container.
            Name = probeCal.SerialNumber;
            DisplayString = probeCal.SerialNumber;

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
