/*
 * Shared model for continuous measurement dialogs. The Start and Stop flags pick a MeasureAction,
 * and LoadDataIntoContainer copies the edited values into a ContinuousMeasurementScanContainer
 * that subclasses then validate.
 */
using DilGui.Model.DataContainers;

namespace DilGui.Model.DialogEditors
{
    public class BaseContinuousMeasurementEditor : BaseMeasurementEditor
    {
        #region Variables
        protected ContinuousMeasurementScanContainer _contMeasContainer;
        private bool _isStartSelected;
        private bool _isStopSelected;
        #endregion

        #region Constructor
        public BaseContinuousMeasurementEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;
            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;

            _contMeasContainer = new ContinuousMeasurementScanContainer();
        }
        #endregion

        #region Properties
        public bool IsStartSelected
        {
            get
            {
                return _isStartSelected;
            }
            set
            {
                _isStartSelected = value;
                // Only a true value changes MeasAction, and clearing the flag leaves the last
                // action in place, so with paired options the one set true decides.
                if (_isStartSelected)
                {
                    MeasAction = MeasureAction.Start;
                }
            }
        }
        public bool IsStopSelected
        {
            get
            {
                return _isStopSelected;
            }
            set
            {
                _isStopSelected = value;
                if (_isStopSelected)
                {
                    MeasAction = MeasureAction.Stop;
                }
            }
        }
        public MeasureAction MeasAction { get; set; }
        #endregion

        #region Methods and functions
        /// <summary>
        /// Must run before the container is validated, because until then the container does not
        /// hold the current editor values.
        /// </summary>
        protected void LoadDataIntoContainer()
        {
            _contMeasContainer.Name = this.Name;
            _contMeasContainer.Comment = this.Comment;
            _contMeasContainer.ControlMode = this.MeasAction;
            _contMeasContainer.SettleTime = this.SettleTime;
            _contMeasContainer.Mode = this.AcqMode;
            // Streaming on start is always switched off, whatever the container held before.
            _contMeasContainer.StreamOnStart = false;
        }
        #endregion
    }
}
