using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DilGui.ViewModel.WizardViewModels
{
    /// <summary>
    /// Wizard page that switches between two modes. Open mode warms the chamber to room temperature
    /// and then vents it. Purge mode purges the chamber once the probe is inserted. The button
    /// title and instructions always follow the current mode.
    /// </summary>
    public class OpenOrPurgeChamberPageViewModel : WizardPageViewModelBase
    {
        private enum DialogMode
        {
            OpenMode,
            PurgeMode
        }

        private const string INSTRUCTION_STRING_FOR_OPEN        
            = @"Press ""Open Chamber"" to bring the chamber to room temperature and vent.";

        private const string INSTRUCTION_STRING_FOR_PURGE
            = @"Chamber is now flooding. Insert the Dilatometer probe with the capsule mounted into the sample chamber. Close the clasps on the probe when installed. Press ""Purge"" to purge the chamber before continuing.";
            
        private const string INSTRUCTION_STRING_FOR_GOING_TO_ROOM_TEMP
            = @"Going to room temperature...";

        private DialogMode                  _dialogMode;

        private readonly DispatcherTimer    _statusDispTimer;
        private readonly DispatcherTimer    _goToRoomTempTimer;

        public RelayCommand OpenOrPurgeChamberCommand
        {
            get;
            private set;
        }

        public OpenOrPurgeChamberPageViewModel(IMainModel inMainModel)
            : base(inMainModel)
        {
            //create command to handle open/purge button.
            OpenOrPurgeChamberCommand
                = new RelayCommand(HandleOpenOrPurgeCommand, AlwaysEnableThisCommand);

            // look at the current chamber status to see if we should be in open or purge mode
            Dictionary<string, string> statusInfo = _model.GetChamberStatusForWizard();
            // The starting mode follows the chamber state. An open or opening chamber only needs
            // purging, and a closed or closing one must be opened first. Any other value,
            // "unknown" included, throws, so the page and the wizard that builds it fail to
            // construct. A missing "Chamber" key throws from the dictionary lookup.
            switch (statusInfo["Chamber"])
            {
                case "open":
                case "opening":     
                        SetDialogInPurgeMode();     
                        break;
                case "closed":
                case "closing":     
                        SetDialogInOpenMode();      
                        break;
                case "unknown":     
                default:            
                    {           
                        string errorMsg = "Received bad chamber status [" + statusInfo["Chamber"] + "] from Dilatometer Option Controller. Please exit wizard.";
                        throw new ArgumentException(errorMsg);
                    }
            }

            //now I want to popuate the string with the block temperature, block temp status, chamber status and probe status.
            //we will start a dispatch timer to update the status string on a regular basis. We will also call update status now
            //to update the status of the status string.
            //Initially the status string is empty so if you do not update you will get a blank string.
            UpdateStatuses(null, null);
            // Refreshes the status line once a second while the page exists. Ticks run on the UI
            // thread, so the model is always read from that thread.
            _statusDispTimer = new DispatcherTimer();
            _statusDispTimer.Interval = TimeSpan.FromSeconds(1);
            _statusDispTimer.Tick += UpdateStatuses;
            _statusDispTimer.Start();

            // Not started here. It is started only after the room-temperature request is sent, and
            // CheckForRoomTemp stops it.
            _goToRoomTempTimer = new DispatcherTimer();
            _goToRoomTempTimer.Interval = TimeSpan.FromSeconds(1);
            _goToRoomTempTimer.Tick += CheckForRoomTemp;
        }

        

        #region ExposedProperties

        public string Instructions
        {
            get
            {
                return _instructions;
            }

            set
            {
                _instructions = value;
                OnPropertyChanged("Instructions");
            }
        }
        private string _instructions;

        public string ButtonTitle
        {
            get
            {
                return _buttonTitle;
            }

            set
            {
                _buttonTitle = value;
                OnPropertyChanged("ButtonTitle");
            }
        }
        private string _buttonTitle;

        public string StatusString
        {
            get
            {
                return _statusString;
            }

            set
            {
                _statusString = value;
                OnPropertyChanged("StatusString");
            }
        }
        private string _statusString;

        public bool NextEnabled
        {
            get
            {
                return _nextEnabled;
            }

            set
            {
                _nextEnabled = value;
                // Raises IsValid rather than NextEnabled because the wizard's Next command calls
                // IsValid(), which returns this flag.
                RaisePropertyChanged("IsValid");                
            }
        }
        private bool _nextEnabled;

        #endregion

        //everything is always enabled.
        private bool AlwaysEnableThisCommand(object obj)
        {
            return true;
        }

        internal override bool IsValid()
        {
            return NextEnabled;
        }

        private void SetDialogInOpenMode()
        {
            _dialogMode     = DialogMode.OpenMode;
            Instructions    = INSTRUCTION_STRING_FOR_OPEN;
            NextEnabled     = true;
            ButtonTitle     = "Open Chamber";            
        }

        private void SetDialogInPurgeMode()
        {
            _dialogMode     = DialogMode.PurgeMode;
            Instructions    = INSTRUCTION_STRING_FOR_PURGE;
            NextEnabled     = true;
            ButtonTitle     = "Purge";            
        }

        /// <summary>
        /// Next is disabled while an action runs. Open sends the room-temperature request, then
        /// polls once a second until CheckForRoomTemp opens the chamber and switches to purge mode.
        /// Purge returns straight to open mode. If the model throws, the message is shown and the
        /// mode is left unchanged, but Instructions and Next keep whatever was set before the
        /// failing call.
        /// </summary>
        private void HandleOpenOrPurgeCommand(object obj)
        {
            try
            {
                switch (_dialogMode)
                {
                    case DialogMode.OpenMode:
                        Instructions = INSTRUCTION_STRING_FOR_GOING_TO_ROOM_TEMP;
                        NextEnabled = false;
                        _model.DoWizardGoToRoomTemp();          

                        //now go to the next phase, which is when we start a dispatch timer, 
                        //which is going to check the chamber status until
                        //it reaches room temperature.
                        _goToRoomTempTimer.Start();
                        break;

                    case DialogMode.PurgeMode:
                        NextEnabled = false;
                        //do the wizard purge chamber here
                        _model.DoWizardPurgeChamber();          

                        //back to open mode
                        SetDialogInOpenMode();                  
                        break;
                }
            }
            catch (Exception ex)
            {
                _model.ShowErrorMessage(ex.Message);
            }

        }

        //hander function for the timer which updated the statuses
        private void UpdateStatuses(object sender, EventArgs e)
        {
            double  BlockTemp       = _model.BlockTemperatureForStatus;     
            string  blockTempStatus = _model.BlockTemperatureStatus;        
           
            string  chamberStatus   = _model.ChamberStatus;                 
            string  probeStatus     = _model.ProbeStatus;                   

            
            // Example: 293.456 with "0.##" gives "293.46K, " followed by the three status strings,
            // comma separated. The decimal separator follows the current culture.
            StatusString            = BlockTemp.ToString("0.##") + "K, " +        //converting block temp into string
                                      blockTempStatus + ", " +
                                      chamberStatus + ", " +
                                      probeStatus;
        }

        //hander function for the timer which checks for room temp.  If it is at room temperature, then
        //open the chamber and go to the purge mode.
        private void CheckForRoomTemp(object sender, EventArgs e)
        {
            // Does nothing until the model reports room temperature. The timer is stopped before
            // the open call, so the chamber is opened only once per room-temperature request.
            if(!(_model.CheckIfChamberIsAtRoomTemp()))            
                return;

            _goToRoomTempTimer.Stop();

            _model.DoWizardOpenChamber();     

            SetDialogInPurgeMode();     
        }

    }
}
