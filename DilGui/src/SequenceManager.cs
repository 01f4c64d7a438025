using System;
using System.Windows.Threading;
using DilGui.Model.DataContainers;


namespace DilGui
{
    /// <summary>
    /// Connects MultiVu sequence commands to the main model. It starts a measurement, then holds
    /// the sequence until the monitor sees the measurement end or the start timeout passes.
    /// </summary>
    public class SequenceManager : ISequenceManager
    {
        // See API docs in MultiVu.HTM: "SetHoldOffState() always push() and pop() to preserve the current state"
        const int HOLDOFF_SUSPEND = 1; // have sequence pause instead of run
        /// <summary>
        /// A negative value releases every pending holdoff at once, so one call is enough however
        /// many were taken.
        /// </summary>
        const int HOLDOFF_RELEASE_ALL = -1; // release all pending holdoffs, sequence will continue running

        /// <summary>
        /// Must stay under one second, because the timeout tick count below uses only the
        /// millisecond part of the interval.
        /// </summary>
        const double MONITOR_FREQ_SEC = 0.5; // monitor frequency in seconds

        const double WAIT_FOR_MEAS_TO_START_SEC = 60.0; // amount of time before release sequence control back to MV GUI

        readonly IMainModel _mainModel;
        readonly IMultiVu _mvPtr;
        
        // The MSM/TEM/CON sequence commands must have a measurement running, messaging, or backlog processing in 
        // order for the sequence to stay open until the measurement is complete. This timer polls the dil gui's 
        // main model for the state of the dil acquisition and releases the sequence if it is done or the timeout is reached.
        readonly int _approxNumTickForMeasTimeout;
        /// <summary>
        /// Counts ticks only while waiting for the measurement to start; once it runs, no timeout
        /// applies.
        /// </summary>
        int _numRunningTicks;

        /// <summary>
        /// Ticks run on the dispatcher of the thread that constructed this object.
        /// </summary>
        readonly DispatcherTimer _sequenceMeasMonitor;
        bool _hasStartedRunning;
        bool _isFinished;

        public enum MeasurementType
        {
            ThermalExpansion,
            Magnetostriction,
            Continuous
        }


        public const string NO_PROJECT_SET_ERR      = "ERROR: There is no project currently open.";
        public const string NO_SAMPCELL_SET_ERR     = "ERROR: There is no sample/cell property currently set.";
        public const string REMEDY_STR              = "Please abort the sequence, make sure a project is open and there is a Sample/Cell property set and then retry the sequence.";

        
        public SequenceManager(IMainModel mainModel, IMultiVu mvPtr)
        {
            _mainModel = mainModel;
            _mvPtr = mvPtr;

            // The MSM/TEM/CON sequence commands must have a measurement running, messaging, or backlog processing in 
            // order for the sequence to stay open until the measurement is complete. This timer polls the dil gui's 
            // main model for the state of the dil acquisition and releases the sequence if it is done or the timeout is reached.
            _sequenceMeasMonitor = new DispatcherTimer { Interval = TimeSpan.FromSeconds(MONITOR_FREQ_SEC) };
            _sequenceMeasMonitor.Tick += CheckForMeasurementUpdates;
            // Interval.Milliseconds is the millisecond part of the interval, not its total. With
            // 0.5 s this gives 60 / (500 / 1000) = 120 ticks, about one minute.
            _approxNumTickForMeasTimeout = (int)(WAIT_FOR_MEAS_TO_START_SEC / ((double)_sequenceMeasMonitor.Interval.Milliseconds / 1000.0));
        }

        /// <summary>
        /// When necessary, this method will release all of a sequence's holdoffs.
        /// This allows the sequence to continue executing control back to MultiVu.
        /// </summary>
        private void CheckForMeasurementUpdates(object sender, EventArgs e)
        {
            // IF the measurement takes over WAIT_FOR_MEAS_TO_START_SEC to start, 
            // then continue the sequence (this is an odd situation but it needs to be handled)
            if (!_hasStartedRunning)
            {
                _numRunningTicks++;
                // Past the timeout the holdoffs are released even though nothing started, so the
                // sequence does not stay paused.
                if (_numRunningTicks > _approxNumTickForMeasTimeout)
                {
                    SetHoldOffStateSoSeqContinues();
                    StopMeasMonitor();
                }
                
                // if the current measurement has started running
                // then track that so we know to continue the sequence when it is finished
                if (IsMeasurementStarted())
                {
                    _hasStartedRunning = true;
                }
            }

            // The measurement process takes a while to get going, so we check to make sure that it actually started running.
            // Or you will be misled into thinking that it is finished when it is not running yet.
            if (_hasStartedRunning)
            {
                if (IsMeasurementFinished())
                {
                    _isFinished = true;
                }
            }

            // When the measurement is finished, release all holdoffs and stop monitoring acquisition
            if (_isFinished)
            {
                SetHoldOffStateSoSeqContinues();
                StopMeasMonitor();
            }
        }

        /// <summary>
        /// Called on both start and stop, so each measurement counts its ticks from zero.
        /// </summary>
        private void ResetRunningMeasCheckVariables()
        {
            _numRunningTicks    = 0;
            _hasStartedRunning  = false;
            _isFinished         = false;
        }

        private void StartMeasMonitor()
        {
            ResetRunningMeasCheckVariables();
            _sequenceMeasMonitor.Start();
        }

        private void StopMeasMonitor()
        {
            ResetRunningMeasCheckVariables();
            _sequenceMeasMonitor.Stop();
        }
        
        public bool HandleThermExpSeqCmdEdit(ref TemperatureScanContainer tempScan)
        {
            var isOk = _mainModel.DoThermalExpansionSeqCommandEdit(ref tempScan);
            return isOk;
        }

        /// <summary>
        /// Returns false when the run started and the sequence must wait for the monitor. Returns
        /// true to let the sequence move on at once, which also happens after the missing project
        /// or sample/cell message.
        /// </summary>
        public bool RunThermExpansionMeasurement(TemperatureScanContainer tempScan)
        {
            var doContinue = true;

            if (!DoesOptionHaveProjectAndSampleCellPropSet())
            {
                return doContinue;
            }

            var isOk = _mainModel.RunThermExpansionMeas(tempScan);
            if (isOk)
            {
                // The monitor starts only after the model accepted the run, so a failed start
                // never leaves the sequence waiting on it.
                StartMeasMonitor();
                doContinue = false;
            }
            else
            {
                doContinue = true;
            }
            
            return doContinue;
        }

        public bool HandleMagnetostricionSeqCmdEdit(ref FieldScanContainer fieldScan)
        {
            var isOk = _mainModel.HandleMagnetostrictionSeqCommandEdit(ref fieldScan);
            return isOk;
        }

        public bool RunMagnetostrictionMeasurement(FieldScanContainer fieldScan)
        {
            var doContinue = true;

            if (!DoesOptionHaveProjectAndSampleCellPropSet())
            {
                return doContinue;
            }

            var isOk = _mainModel.RunMagnetostrictionMeas(fieldScan);
            if (isOk)
            {
                StartMeasMonitor();
                doContinue = false;
            }
            else
            {
                doContinue = true;
            }

            return doContinue;
        }
        
        public bool HandleContinuousSeqCmdEdit(ref ContinuousMeasurementScanContainer contMeasScan)
        {
            var isOk = _mainModel.HandleContinuousSeqCommandEdit(ref contMeasScan);
            return isOk;
        }

        public bool RunContinuousMeasurement(ContinuousMeasurementScanContainer contMeasScan)
        {
            var doContinue = true;

            if (!DoesOptionHaveProjectAndSampleCellPropSet())
            {
                return doContinue;
            }

            var isOk = _mainModel.RunContinuousMeas(contMeasScan);
            if (isOk)
            {
                // Continuous runs release the holdoffs at once instead of being monitored, so the
                // sequence goes on while the measurement keeps running.
                SetHoldOffStateSoSeqContinues();
                doContinue = false;
            }
            else
            {
                doContinue = true;
            }

            return doContinue;
        }
        
        /// <summary>
        /// The project is checked first, so at most one error message is shown per call.
        /// </summary>
        public bool DoesOptionHaveProjectAndSampleCellPropSet()
        {
            if (!_mainModel.IsProjectSet)
            {
                var msg = NO_PROJECT_SET_ERR + "\n\n" + REMEDY_STR;
                _mainModel.ShowErrorMessage(msg);
                return false;
            }

            if (!_mainModel.IsCurrentSampleCellPropSet)
            {
                var msg = NO_SAMPCELL_SET_ERR + "\n\n" + REMEDY_STR;
                _mainModel.ShowErrorMessage(msg);
                return false;
            }

            return true;
        }

        public bool IsMeasurementStarted()
        {
            return _mainModel.IsMeasurementCurrentlyRunning();
        }

        public bool IsMeasurementFinished()
        {
            return _mainModel.IsMeasurementFinished();
        }

        public bool AbortMeasurement()
        {
            // Stopped before the abort so that no later tick releases the holdoffs for the aborted
            // run.
            StopMeasMonitor();

            var aborted = _mainModel.AbortCurrentMeasurement();
            var didNotAbort = !aborted;

            // The result is inverted: true means the model reported that the abort did not
            // succeed.
            return didNotAbort;
        }

        public BaseMeasScanContainer GetDefaultsForMeasurementScan(SequenceManager.MeasurementType measType)
        {
            return _mainModel.GetDefaultsForMeasScan(measType);
        }

        public void SetHoldOffStateSoSeqContinues()
        {
            _mvPtr.SetHoldoffState(HOLDOFF_RELEASE_ALL);
        }

        /// <summary>
        /// Tell the sequence engine in MV to treat this as a legit suspended sequence,
        /// Application.isSuspended will return 1 if running.
        /// </summary>
        public void SetHoldOffStateSoSeqIsSuspended()
        {
            _mvPtr.SetHoldoffState(HOLDOFF_SUSPEND);
        }
    }
}
