/*
 * Shared model for magnetostriction (field scan) dialogs. It holds the start field, end field,
 * rate, approach mode and magnet drive mode on top of the base measurement settings. Two pairs of
 * list and Selected properties translate between enum values and the display strings from
 * BaseMeasurementEditor, the same way the acquisition mode does. LoadDataIntoContainer copies
 * every edited value into the FieldScanContainer, which subclasses fill on initialization and then
 * validate or run.
 */
using System.Collections.ObjectModel;
using DilGui.Model.DataContainers;

namespace DilGui.Model.DialogEditors
{
    public class BaseMagnetostrictionMeasurementEditor : BaseMeasurementEditor
	{
		#region Variables
		/// <summary>
		/// Protected so subclasses can replace it with a container loaded from defaults or handed
		/// in from a sequence.
		/// </summary>
		protected FieldScanContainer _fieldScanContainer;
		private string _selectedFieldApproachMode;
		private string _selectedMagDriveMode;
		#endregion

		#region Constructor
		public BaseMagnetostrictionMeasurementEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
		{
			//Store pointers to injected objects
			_docCommunicator = inputDocCommunicator;
			_msgBox = inputMsgBox;
			_errMsgHandler = inputErrMsgHandler;

			// Starts as an empty container so that LoadDataIntoContainer has a target even before
			// any initialization.
			_fieldScanContainer = new FieldScanContainer();
		}
		#endregion

		#region Properties
		public double StartField { get; set; }
        public double EndField { get; set; }
        public double FieldRate { get; set; }
        public FieldApproachType FieldApproachMode { get; set; }
        public MagnetMode MagnetDriveMode { get; set; }

        public ObservableCollection<string> FieldApproachModeList
        {
            get
            {
                // Offers three approach options and is rebuilt on each read; the temperature
                // editor offers Fast Settle and No O'Shoot instead.
                ObservableCollection<string> fieldApproachModeList = new ObservableCollection<string>
                {
                    APPROACH_MODE_LINEAR,
                    APPROACH_MODE_NO_O_SHOOT,
                    APPROACH_MODE_OSCILLATE
                };
                return fieldApproachModeList;
            }
        }

        public string SelectedFieldApproachMode
        {
            get
            {
                // An approach value outside these three cases returns the previously cached string
                // unchanged.
                switch (FieldApproachMode)
                {
                    case FieldApproachType.Linear:
                        _selectedFieldApproachMode = APPROACH_MODE_LINEAR;
                        break;
                    case FieldApproachType.NoOShoot:
                        _selectedFieldApproachMode = APPROACH_MODE_NO_O_SHOOT;
                        break;
                    case FieldApproachType.Oscillate:
                        _selectedFieldApproachMode = APPROACH_MODE_OSCILLATE;
                        break;
                }
                return _selectedFieldApproachMode;
            }
            set
            {
                _selectedFieldApproachMode = value;
                // Unrecognised strings are cached but do not change FieldApproachMode; for
                // example, "Fast Settle" leaves it as it was.
                switch (_selectedFieldApproachMode)
                {
                    case APPROACH_MODE_LINEAR:
                        FieldApproachMode = FieldApproachType.Linear;
                        break;
                    case APPROACH_MODE_NO_O_SHOOT:
                        FieldApproachMode = FieldApproachType.NoOShoot;
                        break;
                    case APPROACH_MODE_OSCILLATE:
                        FieldApproachMode = FieldApproachType.Oscillate;
                        break;
                }
            }
        }

        public ObservableCollection<string> MagDriveModeList
        {
            get
            {
                ObservableCollection<string> magDriveModeList = new ObservableCollection<string>
                {
                    MAG_MODE_PERSISTENT,
                    MAG_MODE_DRIVEN
                };
                return magDriveModeList;
            }
        }

        public string SelectedMagDriveMode
        {
            get
            {
                // Uses the same caching fallback as the approach mode: an unmatched
                // MagnetDriveMode returns the last string.
                switch (MagnetDriveMode)
                {
                    case MagnetMode.Persistent:
                        _selectedMagDriveMode = MAG_MODE_PERSISTENT;
                        break;
                    case MagnetMode.Driven:
                        _selectedMagDriveMode = MAG_MODE_DRIVEN;
                        break;
                }
                return _selectedMagDriveMode;
            }
            set
            {
                _selectedMagDriveMode = value;
                switch (_selectedMagDriveMode)
                {
                    case MAG_MODE_PERSISTENT:
                        MagnetDriveMode = MagnetMode.Persistent;
                        break;
                    case MAG_MODE_DRIVEN:
                        MagnetDriveMode = MagnetMode.Driven;
                        break;
                }
            }
        }
        #endregion

        #region Methods and functions
        /// <summary>
        /// Maps editor names onto container names, for example StartField to FieldStart and
        /// EndField to FieldFinal. It writes into whatever container _fieldScanContainer currently
        /// refers to.
        /// </summary>
        protected void LoadDataIntoContainer()
        {
            _fieldScanContainer.Name = this.Name;
            _fieldScanContainer.Comment = this.Comment;

            _fieldScanContainer.FieldStart = this.StartField;
            _fieldScanContainer.FieldFinal = this.EndField;
            _fieldScanContainer.FieldRate = this.FieldRate;
            _fieldScanContainer.SettleTime = this.SettleTime;
            _fieldScanContainer.Mode = this.AcqMode;
            _fieldScanContainer.FieldApproachMode = this.FieldApproachMode;
            _fieldScanContainer.MagnetDriveMode = this.MagnetDriveMode;
            // Streaming on start is always forced off before validation or launch.
            _fieldScanContainer.StreamOnStart = false;
        }

        #endregion
    }
}
