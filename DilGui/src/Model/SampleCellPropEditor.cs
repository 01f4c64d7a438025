/*
 * Edits the sample and cell properties through a dialog. InitializeFromEdit loads existing
 * properties, while InitializeFromDefault resets the container with no path so the save produces a
 * new entry. Initialize then copies the container into bindable properties. Save copies them back,
 * validates, stores and closes. The setters that feed IsValid raise its change notification so the
 * dialog can re-check it.
 */
using System;
using System.Collections.ObjectModel;

namespace DilGui.Model
{
    public class SampleCellPropEditor : BaseDialogEditor
    {
        /// <summary>
        /// "OK" when editing and "Save New" when creating, set by the matching Initialize entry
        /// point.
        /// </summary>
        public string SaveButtonContent { get; set; }

        private SampleCellPropContainer _sampCellPropContainer;
        private INewSampleAndCellPropertiesDialog _dlgHandle;

        public SampleCellPropEditor(DocCommunicator inputDocCommunicator, IMsgBox inputMsgBox, IErrMsgHandler inputErrMsgHandler)
        {
            _docCommunicator = inputDocCommunicator;

            _msgBox = inputMsgBox;
            _errMsgHandler = inputErrMsgHandler;

            _sampCellPropContainer = new SampleCellPropContainer();
        }

        private string _sampleName;
        public string SampleName
        {
            get { return _sampleName; }
            set
            {
                _sampleName = value;
                RaisePropertyChanged("IsValid");
            }
        }

        public string SampleComment { get; set; }

        private double? _sampleLength_mm;
        public double? SampleLength_mm
        {
            get { return _sampleLength_mm; }
            // Nullable so an empty input box can be bound; a null length is saved as 0.
            set { _sampleLength_mm = value; RaisePropertyChanged("SampleLength_mm"); }
        }

        public double RotatorAngle_deg { get; set; }
        
        private string _selectedSampleSlot;
        public string SelectedSampleSlot
        {
            get { return _selectedSampleSlot; }
            set
            {
                _selectedSampleSlot = value;
                RaisePropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// A new two-item list is built on every read; the stored slot codes are "L" and "R".
        /// </summary>
        public ObservableCollection<string> SampleSlotList
        {
            get
            {
                ObservableCollection<string> nameList = new ObservableCollection<string>() {"Left", "Right"};
                return nameList;
            }
        }

        private string _selectedCellSerialNumber;
        public string SelectedCellSerialNumber
        {
            get { return _selectedCellSerialNumber; }
            set
            {
                _selectedCellSerialNumber = value;
                RaisePropertyChanged("IsValid");
            }
        }
        public ObservableCollection<string> CellSerialNumberList
        {
            // Queried from the document communicator on every read, so the list reflects its
            // current cells.
            get { return _docCommunicator.GetListOfCells(); }
        }

        private string _selectedProbeSerialNumber;
        public string SelectedProbeSerialNumber
        {
            get { return _selectedProbeSerialNumber; }
            set
            {
                _selectedProbeSerialNumber = value;
                RaisePropertyChanged("IsValid");
            }
        }
        public ObservableCollection<string> ProbeSerialNumberList
        {
            get { return _docCommunicator.GetListOfProbes(); }
        }

        public void InitializeFromEdit(INewSampleAndCellPropertiesDialog dlg, string sampleCellPropPath)
        {
            SaveButtonContent = "OK";
            _sampCellPropContainer = _docCommunicator.GetSampleCellProperties(sampleCellPropPath);
            Initialize(dlg);
        }

        /// <summary>
        /// The container is reused, so any values from an earlier edit are overwritten field by
        /// field.
        /// </summary>
        public void InitializeFromDefault(INewSampleAndCellPropertiesDialog dlg)
        {
            SaveButtonContent = "Save New";
            _sampCellPropContainer.Path = null;  // Clear this out to ensure we get a new one back from server
            _sampCellPropContainer.EffectiveTimestamp = 0;
            _sampCellPropContainer.SampleName = "";
            _sampCellPropContainer.SampleComment = "";
            _sampCellPropContainer.SampleLength_mm = 0;
            _sampCellPropContainer.RotatorAngle_deg = 0;
            _sampCellPropContainer.SampleSlot = "L";
            _sampCellPropContainer.CellSerialNumber = "";
            _sampCellPropContainer.ProbeSerialNumber = "";
            Initialize(dlg);
        }

        private void Initialize(INewSampleAndCellPropertiesDialog dlg)
        {
            _dlgHandle = dlg;

            SampleName = _sampCellPropContainer.SampleName;
            SampleComment = _sampCellPropContainer.SampleComment;
            SampleLength_mm = _sampCellPropContainer.SampleLength_mm;
            RotatorAngle_deg = _sampCellPropContainer.RotatorAngle_deg;
            // Any code other than "L", including null, is shown as "Right".
            SelectedSampleSlot = (_sampCellPropContainer.SampleSlot == "L") ? "Left" : "Right";
            SelectedCellSerialNumber = _sampCellPropContainer.CellSerialNumber;
            SelectedProbeSerialNumber = _sampCellPropContainer.ProbeSerialNumber;
        }

        public void Save()
        {
            LoadDataIntoContainer();

            bool success = _errMsgHandler.HandleErrMsgsAndContinue(_docCommunicator.ValidateSampleCellProperties(_sampCellPropContainer));
            if (success == false)
            {
                return;
            }

            // The dialog closes after storing without checking any result from SetProperties.
            _docCommunicator.SetSampleCellProperties(_sampCellPropContainer.Path, _sampCellPropContainer);
            CloseDialog();
        }

        private void LoadDataIntoContainer()
        {
            _sampCellPropContainer.SampleName = SampleName;
            _sampCellPropContainer.SampleComment = SampleComment;
            // For example, a null length saves as 0 and 12.5 saves as 12.5.
            _sampCellPropContainer.SampleLength_mm = (SampleLength_mm.HasValue == true) ? Convert.ToDouble(SampleLength_mm) : 0;
            _sampCellPropContainer.RotatorAngle_deg = RotatorAngle_deg;
            // Mirror of Initialize: "Left" maps to "L", and anything else, including null, maps to
            // "R".
            _sampCellPropContainer.SampleSlot = (SelectedSampleSlot == "Left") ? "L" : "R";
            _sampCellPropContainer.CellSerialNumber = SelectedCellSerialNumber;
            _sampCellPropContainer.ProbeSerialNumber = SelectedProbeSerialNumber;
        }

        private void CloseDialog()
        {
            _dlgHandle.DialogResult = true;  // Async function has completed, ok to close the dialog now.
        }

        public bool IsValid
        {
            get
            {
                return DoCrudeSelfValidation();
            }
        }

        /// <summary>
        /// Each check compares with "" only, so an empty string fails but a null value passes.
        /// </summary>
        private bool DoCrudeSelfValidation()
        {
            bool result = true;

            if (SampleName == "")
            {
                result = false;
            }

            if (SelectedSampleSlot == "")
            {
                result = false;
            }

            if (SelectedCellSerialNumber == "")
            {
                result = false;
            }

            if (SelectedProbeSerialNumber == "")
            {
                result = false;
            }

            return result;
        }
    }
}
