using System;
using System.Collections.Generic;
using System.Linq;
using DilGui.Model.DataContainers;
using System.Windows.Forms;

namespace DilGui.ViewModel.WizardViewModels
{
    /// <summary>
    /// This view model controls the Cell And Probe Test Page of the wizard.
    /// </summary>
    public class CellAndProbeTestPageViewModel : WizardPageViewModelBase
    {
        #region Fields
        /// <summary>
        /// Gets or sets the text on the Test button.
        /// </summary>
        private string _testButtonText;

        /// <summary>
        /// Gets or sets a flag indicating if the Test button is enabled.
        /// </summary>
        private bool _isTestEnabled;

        /// <summary>
        /// Gets or sets the test results.
        /// </summary>
        private string _testResults;

        /// <summary>
        /// Gets or sets the cell temperature measured.
        /// </summary>
        private string _cellThermMeasured;

        /// <summary>
        /// Gets or sets the cell temperature expected.
        /// </summary>
        private string _cellThermExpected;

        /// <summary>
        /// Gets or sets the cell imbalance measured.
        /// </summary>
        private string _cellImbalanceMeasured;

        /// <summary>
        /// Gets or sets the cell imbalance expected.
        /// </summary>
        private string _cellImbalanceExpected;

        /// <summary>
        /// Gets or sets the bridge status
        /// </summary>
        private string _bridgeStatus;

        /// <summary>
        /// Gets or sets a flag indicating if the Finish button is enabled.
        /// </summary>
        private bool _isFinishEnabled;
        #endregion Fields

        #region Commands
        /// <summary>
        /// Gets the RunCellAndProbeTest command.
        /// </summary>
        public RelayCommand RunCellAndProbeTestCommand { get; private set; }
        #endregion Commands

        #region Constructors
        /// <summary>
        /// Create a new instance of the CellAndProbeTestPageViewModel
        /// class.
        /// </summary>
        /// <param name="inMainModel">Reference to the main model.</param>
        public CellAndProbeTestPageViewModel(IMainModel inMainModel)
            :base(inMainModel)
        {
            // The predicate always allows execution. The Test button is disabled through the
            // IsTestEnabled binding instead.
            RunCellAndProbeTestCommand = new RelayCommand(RunCellAndProbeTest, AlwaysEnableThisCommand);

            // Every result field starts as an empty string rather than null.
            ClearOldResults();

            TestButtonText = "Test";
            IsTestEnabled = true;
            // Finish stays disabled until one test run has completed, since IsValid returns this
            // flag.
            IsFinishEnabled= false;
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets or sets the text in the Test button.
        /// </summary>
        public string TestButtonText
        {
            get
            {
                return _testButtonText;
            }

            set
            {
                _testButtonText = value;
                RaisePropertyChanged("TestButtonText");
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the Test button should be
        /// enabled.  Should be enabled after test has completed.
        /// </summary>
        public bool IsTestEnabled
        {
            get
            {
                return _isTestEnabled;
            }

            set
            {
                _isTestEnabled = value;
                RaisePropertyChanged("IsTestEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the text for the test results.
        /// </summary>
        public string TestResults
        {
            get
            {
                return _testResults;
            }

            set
            {
                _testResults = value;
                RaisePropertyChanged("");
            }
        }

        /// <summary>
        /// Gets or sets the measured cell temperature.
        /// </summary>
        public string CellThermMeasured
        {
           get
            {
                return _cellThermMeasured;
            }
            set
            {
                _cellThermMeasured = value;
                RaisePropertyChanged("CellThermMeasured");
            }
            
        }

        /// <summary>
        /// Gets or sets the expected cell temperature.
        /// </summary>
        public string CellThermExpected
        {
           get
            {
                return _cellThermExpected;
            }
            set
            {
                _cellThermExpected = value;
                RaisePropertyChanged("CellThermExpected");
            }
            
        }

        /// <summary>
        /// Gets or sets the measured cell imbalance.
        /// </summary>
        public string CellImbalanceMeasured
        {
          get
            {
                return _cellImbalanceMeasured;
            }
            set
            {
                _cellImbalanceMeasured = value;
                RaisePropertyChanged("CellImbalanceMeasured");
            }
            
        }

        /// <summary>
        /// Gets or sets the expected cell imbalance.
        /// </summary>
        public string CellImbalanceExpected
        {
          get
            {
                return _cellImbalanceExpected;
            }
            set
            {
                _cellImbalanceExpected = value;
                RaisePropertyChanged("CellImbalanceExpected");
            }
           
        }

        /// <summary>
        /// Gets or sets the bridge status.
        /// </summary>
        public string BridgeStatus
        {
           get
            {
                return _bridgeStatus;
            }
            set
            {
                _bridgeStatus = value;
                RaisePropertyChanged("BridgeStatus");
            }
            
        }

        /// <summary>
        /// Gets or sets a value indicating if the Finish button
        /// is enabled or disabled.
        /// </summary>
        public bool IsFinishEnabled
        {
            get
            {
                return _isFinishEnabled;
            }
            set
            {
                _isFinishEnabled = value;
                RaisePropertyChanged("IsValid");
            }
        }
        #endregion Public Properties

        #region Private Methods, WizardPageViewModelBase Members
        /// <summary>
        /// Runs the cell and probe test
        /// </summary>
        /// <param name="obj"></param>
        public void RunCellAndProbeTest(object obj)
        {
            // The button state is set before the blocking test call so the user sees that a test
            // is running.
            TestButtonText = "Testing...";
            IsTestEnabled = false;
            IsFinishEnabled = false;
            ClearOldResults();

            // Allow the gui to update
            var dt = DateTime.Now.AddMilliseconds(50);
            // The test runs on the UI thread and blocks it. Pumping messages for about 50 ms lets
            // the "Testing..." state render first.
            while (DateTime.Now < dt)
            {
                Application.DoEvents();
            }

            // This call is synchronous. Nothing below runs until all results have been returned.
            List<CellAndProbeTestResult> testResults = _model.DoWizardRunCellAndProbeTest();

            // Flag whether any result reports on the probe being plugged in.
            // Without such a result only the results relating to the probe are listed.
            bool hasProbePluggedInResult = testResults.Any(result => result.Message.ToUpper().Contains("PROBE") && result.Message.ToUpper().Contains("PLUGGED IN"));

            string testText = "";
            foreach (CellAndProbeTestResult result in testResults)
            {
                try
                {
                    // A fatal message gets a dialog, but the result is still processed and listed
                    // below.
                    if (result.Message.Contains("Fatal error in DOC while running test: "))
                        _model.ShowErrorMessage(result.Message);


                    // The result about the probe being plugged in is not listed itself
                    if (result.Message.ToUpper().Contains("PROBE") && result.Message.ToUpper().Contains("PLUGGED IN"))
                        continue;

                    // The probe check is case-insensitive, as in the plugged-in test.
                    if (!hasProbePluggedInResult)
                    {
                        if (result.Message.ToUpper().Contains("PROBE"))
                        {
                            testText += result.Dispostion.ToString().ToUpper() + " - " + result.Message + "\n";
                        }
                    }
                    else
                    {
                        testText += result.Dispostion.ToString().ToUpper() + " - " + result.Message + "\n";
                    }

                    // Results containing "invalid" are still listed above, but they never update
                    // the measured or expected fields. This match is case-sensitive.
                    if (result.Message.Contains("invalid"))
                        continue;

                    // If several results mention "temperature", the last one wins. The measured
                    // value is shown as "..." when no plugged-in result exists.
                    if (result.Message.Contains("temperature"))
                    {
                        CellThermMeasured = (hasProbePluggedInResult) ? result.Measured : "...";
                        CellThermExpected = result.Expected;
                    }

                    if (result.Message.Contains("imbalance"))
                    {
                        CellImbalanceMeasured = (hasProbePluggedInResult) ? result.Measured : "...";
                        CellImbalanceExpected = result.Expected;
                    }

                    // The loop number is the third space-separated word. For example, "PID loop 3
                    // is closed" gives "Loop 3". A shorter message throws and is reported by the
                    // catch below.
                    if (result.Message.Contains("PID loop"))
                    {
                        string loopNumStr = result.Message.Split(' ')[2]; // Format is: "PID loop N is..."
                        BridgeStatus = "Loop " + loopNumStr;

                        // Get the status of the loop and add to bridge status
                        _model.UpdateStatuses();
                        string feedBackStatus = _model.FeedBackForStatus;
                        // An open loop keeps the bare "Loop N" text.
                        if (!feedBackStatus.Contains("Closed"))
                            continue;

                        // "Coarse" and "Standard" are checked independently, so both suffixes can
                        // be appended.
                        if (feedBackStatus.Contains("Coarse"))
                            BridgeStatus += ": Coarse";

                        if (feedBackStatus.Contains("Standard"))
                            BridgeStatus += ": Standard";
                    }

                }
                catch (Exception )
                {
                    // A parse failure affects only this result. The loop continues with the next
                    // one.
                    string str = "Error parsing test result: \n\nDisposition = " + result.Dispostion.ToString() + "\nMessage = " + result.Message;
                    _model.ShowErrorMessage(str);
                }
            }

            // The text is published once after the loop, so partial output is never shown.
            TestResults = testText;
            TestButtonText = "Test";
            IsTestEnabled = true;
            // Finish is enabled after any completed run, whatever the dispositions were.
            IsFinishEnabled = true;
        }

        /// <summary>
        /// Clears the entries for the last test run.
        /// </summary>
        private void ClearOldResults()
        {
            // Called both on construction and before each run, so stale values never mix with new
            // ones.
            CellThermMeasured = "";
            CellThermExpected = "";
            CellImbalanceMeasured = "";
            CellImbalanceExpected = "";
            BridgeStatus = "";
            TestResults = "";
        }

        /// <summary>
        /// Returns if the current UI entries are valid.
        /// </summary>
        /// <returns></returns>
        internal override bool IsValid()
        {
            // The page counts as valid only once a test run has finished.
            return IsFinishEnabled;
        }

        /// <summary>
        /// Method to return a value indicating if a command should
        /// always be enabled.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool AlwaysEnableThisCommand(object obj)
        {
            return true;
        }
        #endregion Private Methods, WizardPageViewModelBase Members
    }
}
