/*
 * Shared model for thermal expansion (temperature scan) dialogs. It holds the start and end
 * temperature, rate and approach mode on top of the base measurement settings. It maps the
 * approach enum to and from the Fast Settle and No O'Shoot display strings, and copies everything
 * into a TemperatureScanContainer for subclasses to validate.
 */
using System.Collections.ObjectModel;
using DilatometerOptionController;
using DilGui.Model.DataContainers;

namespace DilGui.Model.DialogEditors
{
	public class BaseThermExpansionMeasurementEditor : BaseMeasurementEditor
    {
		#region Variables
		/// <summary>
		/// Protected so a subclass can swap in a container passed from a sequence; the empty one
		/// created in the constructor is the fallback target.
		/// </summary>
		protected TemperatureScanContainer _tempScanContainer;
		private string _selectedTempApproachMode;
        #endregion

        #region Constructor
        public BaseThermExpansionMeasurementEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            //Store pointers to injected objects
            _docCommunicator = inputDocCommunicator;
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;

            _tempScanContainer = new TemperatureScanContainer();
        }
        #endregion

        #region Properties
        public double StartTemperature { get; set; }
        public double EndTemperature { get; set; }
        public double TemperatureRate { get; set; }
        public TempApproachType TempApproachMode { get; set; }

        public ObservableCollection<string> TempApproachModeList
        {
            get
            {
                // Rebuilt on every read, with just the two approaches valid for temperature.
                ObservableCollection<string> tempApproachModeList = new ObservableCollection<string>
                {
                    APPROACH_MODE_FAST_SETTLE,
                    APPROACH_MODE_NO_O_SHOOT
                };
                return tempApproachModeList;
            }
        }

        public string SelectedTempApproachMode
        {
            get
            {
                // Any TempApproachType other than these two returns the previously cached string.
                switch (TempApproachMode)
                {
                    case TempApproachType.FastSettle:
                        _selectedTempApproachMode = APPROACH_MODE_FAST_SETTLE;
                        break;
                    case TempApproachType.NoOShoot:
                        _selectedTempApproachMode = APPROACH_MODE_NO_O_SHOOT;
                        break;
                }
                return _selectedTempApproachMode;
            }
            set
            {
                _selectedTempApproachMode = value;
                // A string that matches neither constant, such as "Linear", is cached but leaves
                // TempApproachMode unchanged.
                switch (_selectedTempApproachMode)
                {
                    case APPROACH_MODE_FAST_SETTLE:
                        TempApproachMode = TempApproachType.FastSettle;
                        break;
                    case APPROACH_MODE_NO_O_SHOOT:
                        TempApproachMode = TempApproachType.NoOShoot;
                        break;
                }
            }
        }
        #endregion

        #region Methods and functions
        /// <summary>
        /// Renames fields as it copies: StartTemperature becomes TempStart, EndTemperature becomes
        /// TempFinal, TemperatureRate becomes TempRate and TempApproachMode becomes TempMode.
        /// </summary>
        protected void LoadDataIntoContainer()
        {
            _tempScanContainer.Name = this.Name;
            _tempScanContainer.Comment = this.Comment;

            _tempScanContainer.TempStart = this.StartTemperature;
            _tempScanContainer.TempFinal = this.EndTemperature;
            _tempScanContainer.TempRate = this.TemperatureRate;
            _tempScanContainer.SettleTime = this.SettleTime;
            _tempScanContainer.Mode = this.AcqMode;
            _tempScanContainer.TempMode = this.TempApproachMode;
            // Streaming on start is always forced off.
            _tempScanContainer.StreamOnStart = false;
        }

        #endregion
    }
}
