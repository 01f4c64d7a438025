/*
 * Shared model for measurement dialogs. It keeps the name, comment, settle time and acquisition
 * mode, and translates between the AcquisitionMode enum and the display strings offered in a
 * selection list. The constants below are those display strings, and the field, temperature and
 * continuous editors reuse them for their own lists.
 */
using System.Collections.ObjectModel;

namespace DilGui.Model
{
	public abstract class BaseMeasurementEditor : BaseDialogEditor
    {
		#region Constants
		public const string COARSE_RESOLUTION = "Coarse Resolution";
        public const string STD_RESOLUTION = "Standard Resolution";
        public const string APPROACH_MODE_FAST_SETTLE = "Fast Settle";
        public const string APPROACH_MODE_NO_O_SHOOT = "No O'Shoot";
        public const string APPROACH_MODE_LINEAR = "Linear";
        public const string APPROACH_MODE_OSCILLATE = "Oscillate";
        public const string MAG_MODE_PERSISTENT = "Persistent";
        public const string MAG_MODE_DRIVEN = "Driven";
		#endregion

		#region Variables
		/// <summary>
		/// Caches the last display string that was shown or set; the getter refreshes it from
		/// AcqMode.
		/// </summary>
		private string _selectedAcqMode;
		#endregion

		#region Properties
		public string Name { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Only this class and its subclasses can set it, through SelectedAcqMode or when loading
        /// from a container.
        /// </summary>
        public DataContainers.AcquisitionMode AcqMode { get; protected set; }
        public double SettleTime { get; set; }

        public ObservableCollection<string> AcquistionModeList
        {
            get
            {
                // A new collection is built on every read, so it always lists exactly the two
                // resolution strings and holds no state.
                ObservableCollection<string> acqModeList = new ObservableCollection<string>
                {
                    COARSE_RESOLUTION,
                    STD_RESOLUTION
                };
                return acqModeList;
            }
        }

        public string SelectedAcqMode
        {
            get
            {
                // If AcqMode is neither Coarse nor Standard, no case matches and the previously
                // cached string is returned, which is null if none was ever set.
                switch (AcqMode)
                {
                    case DataContainers.AcquisitionMode.Coarse:
                        _selectedAcqMode = COARSE_RESOLUTION;
                        break;
                    case DataContainers.AcquisitionMode.Standard:
                        _selectedAcqMode = STD_RESOLUTION;
                        break;
                }
                return _selectedAcqMode;
            }
            set
            {
                _selectedAcqMode = value;
                // A string that matches neither constant is still cached, but AcqMode stays
                // unchanged.
                switch (_selectedAcqMode)
                {
                    case COARSE_RESOLUTION:
                        AcqMode = DataContainers.AcquisitionMode.Coarse;
                        break;
                    case STD_RESOLUTION:
                        AcqMode = DataContainers.AcquisitionMode.Standard;
                        break;
                }
            }
        }
        #endregion
    }
}
