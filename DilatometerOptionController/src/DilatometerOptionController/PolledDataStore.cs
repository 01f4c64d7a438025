/*
 * Keeps a cached snapshot of instrument and dilatometer readings that a background task refreshes
 * on request. The constructor starts a long-running task whose Service loop opens one instrument
 * and calls Retrieve about every 100 ms until Dispose cancels it. A GetData caller posts its
 * maximum acceptable age and clears dataReady under the shared lock, then waits. The wait ends
 * when Retrieve either replaces the snapshot with fresh readings or confirms that the current one
 * is young enough. Calibration values set through SetCellConstant, SetSampleLength,
 * SetSlotMultiplier and TableInterp are read under the same lock while a fresh DilData is built.
 */
using BRIRIREX.Logger.Interfaces;
using DilCapture.Interfaces;

using DilatometerOptionController.Hardware;

using PelroZo.QDInstrument;

using System;
using System.Threading;
using System.Threading.Tasks;



namespace DilatometerOptionController
{
    /// <summary>
    /// One polling pass's readings. With opt-in serialization only members marked JsonProperty
    /// reach the JSON, so the timestamps, field_status and temperature_setpoint stay internal. Enum
    /// members are written as their names.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    class DilData
    {
        private double baseTemperature;

        private double baseTemperatureTimestamp;

        private QDInstrumentBase.TemperatureStatus baseTemperatureStatus;

        private QDInstrumentBase.ChamberStatus chamberStatus;

        private double chamberStatus_timestamp;

        private ProbeState probeStatus;

        private double probeStatus_timestamp;

        private double cellTemperature;

        private double dataBlock_ts;


        private double fieldValue;

        private double fieldTimestamp;
        private QDInstrumentBase.FieldStatus fieldStatus;

        private double fractionalImbalance;

        private double linearImbalance;


        private double linearImbalance_ts;

        private string pidMode;

        private double pidMode_ts;

        double setpointTemperature;
        
        /// <summary>
        /// Zero timestamps make a new, empty snapshot look old to the age check in Retrieve, so the
        /// first request with a finite age triggers a full read.
        /// </summary>
        public DilData()
        {
            base_temperature_ts = 0;
            chamber_status_ts = 0;
            probe_state_ts = 0;
            
            dil_datablock_ts = 0;
            field_ts = 0;
           
            linear_imbalance_ts = 0;
        }

        [Newtonsoft.Json.JsonProperty("base_temperature")]
        public double base_temperature
        {
            get { return baseTemperature; }
            set { baseTemperature = value; }
        }

        /// <summary>
        /// Instrument-reported time of the temperature reading; Retrieve measures the age of the
        /// whole snapshot from this value alone.
        /// </summary>
        public double base_temperature_ts
        {
            get { return baseTemperatureTimestamp; }
            set { baseTemperatureTimestamp = value; }
        }

        [Newtonsoft.Json.JsonProperty("base_temperature_status")]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public QDInstrumentBase.TemperatureStatus base_temperature_status
        {
            get { return baseTemperatureStatus; }
            set { baseTemperatureStatus = value; }
        }

        [Newtonsoft.Json.JsonProperty("chamber_status")]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public QDInstrumentBase.ChamberStatus chamber_status
        {
            get { return chamberStatus; }
            set { chamberStatus = value; }
        }

        public double chamber_status_ts
        {
            get { return chamberStatus_timestamp; }
            set { chamberStatus_timestamp = value; }
        }

        [Newtonsoft.Json.JsonProperty("probe_status")]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ProbeState probe_status
        {
            get { return probeStatus; }
            set { probeStatus = value; }
        }

        public double probe_state_ts
        {
            get { return probeStatus_timestamp; }
            set { probeStatus_timestamp = value; }
        }

        [Newtonsoft.Json.JsonProperty("cell_temperature")]
        public double cell_temperature
        {
            get { return cellTemperature; }
            set { cellTemperature = value; }
        }

        public double dil_datablock_ts
        {
            get { return dataBlock_ts; }
            set { dataBlock_ts = value; }
        }

        [Newtonsoft.Json.JsonProperty("field")]
        public double field
        {
            get { return this.fieldValue; }
            set { this.fieldValue = value; }
        }

        public double field_ts
        {
            get { return fieldTimestamp; }
            set { fieldTimestamp = value; }
        }

        public QDInstrumentBase.FieldStatus field_status
        {
            get { return this.fieldStatus; }
            set { this.fieldStatus = value; }
        }

        [Newtonsoft.Json.JsonProperty("fractional_imbalance")]
        public double fractional_imbalance
        {
            get { return this.fractionalImbalance; }
            set { this.fractionalImbalance = value; }
        }

        [Newtonsoft.Json.JsonProperty("linear_imbalance")]
        public double linear_imbalance
        {
            get { return this.linearImbalance; }
            set { this.linearImbalance = value; }
        }

        public double linear_imbalance_ts
        {
            get { return linearImbalance_ts; }
            set { linearImbalance_ts = value; }
        }

        [Newtonsoft.Json.JsonProperty("pid_mode")]
        public string pid_mode
        {
            get { return this.pidMode; }
            set { this.pidMode = value; }
        }

        public double pid_mode_ts
        {
            get { return pidMode_ts; }
            set { pidMode_ts = value; }
        }

        /// <summary>
        /// Filled only on passes where the caller asked for all data; otherwise it stays 0.
        /// </summary>
        public double temperature_setpoint
        {
            get { return this.setpointTemperature; }
            set { this.setpointTemperature = value; }
        }
    }

    internal class PolledDataStore : IDisposable
    {
        protected Task task;
        protected CancellationToken ct;
        private readonly IDilatometerModule dilatometer;
        private readonly IInstrumentProvider instrumentProvider;
        private readonly IDOCErrorLogger logger;
        private readonly ITimestampProvider timestampProvider;
        /// <summary>
        /// NaN until set, and while NaN the computed linear_imbalance is NaN as well.
        /// </summary>
        private double cellConstant;
        private DilData data = new DilData();
        /// <summary>
        /// Handshake flag: GetData clears it, and Retrieve sets it once the stored snapshot
        /// satisfies the requested age.
        /// </summary>
        private bool dataReady = false;
        /// <summary>
        /// When true, Retrieve also reads the temperature setpoint; it stays set until the next
        /// GetData call changes it.
        /// </summary>
        private bool getAll = false;
        /// <summary>
        /// Requested maximum age in seconds. Positive infinity means no request is pending, which
        /// makes the staleness test in Retrieve false, so idle passes never query the hardware.
        /// </summary>
        private double maxTime = double.PositiveInfinity;
        private double sampleLength;
        /// <summary>
        /// Zero means unset and makes linear_imbalance NaN.
        /// </summary>
        private int slotMultiplier;
        /// <summary>
        /// Guards the calibration values, the handshake fields, the published snapshot and the
        /// interpolation table across the caller and polling threads.
        /// </summary>
        private readonly object sync = new object();
        public MELSADEX.ITableInterpolation tableInterp;
        protected CancellationTokenSource tokenSource;

        public PolledDataStore(IDilatometerModule dilatometer, ITimestampProvider timstampProvider, IInstrumentProvider instrumentProvider, IDOCErrorLogger logger)
        {
            this.dilatometer = dilatometer;
            timestampProvider = timstampProvider;
            this.instrumentProvider = instrumentProvider;
            this.logger = logger;
            cellConstant = double.NaN;
            sampleLength = double.NaN;
            slotMultiplier = 0;
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            // The task gets the source's token, so cancelling before it starts prevents it from
            // running; LongRunning hints that the loop should get a dedicated thread.
            task = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
            task.Start();
        }

        /// <summary>
        /// Assigning a new table disposes the previous one inside the lock, so Retrieve never
        /// evaluates a table while it is being swapped; the store owns whatever table it holds.
        /// </summary>
        public MELSADEX.ITableInterpolation TableInterp
        {
            private get { return tableInterp; }
            set
            {
                lock (sync)
                {
                    if (tableInterp != null)
                        tableInterp.Dispose();

                    tableInterp = value;
                }
            }
        }

        /// <summary>
        /// Only signals cancellation; the Service loop notices it within one wait and disposes the
        /// instrument on its way out.
        /// </summary>
        public void Dispose()
        {
            tokenSource.Cancel();
        }

        protected void Service()
        {
            ct.ThrowIfCancellationRequested();
            WaitHandle ctWaitHandle = ct.WaitHandle;
            try
            {
                // One instrument connection is held for the whole lifetime of the polling loop.
                using (var instrument = instrumentProvider.GetInstrument())
                {
                    while (true)
                    {
                        if (ct.IsCancellationRequested)
                            break;

                        Retrieve(instrument);

                        // Waiting on the token's handle instead of sleeping lets cancellation end
                        // the 100 ms pause at once.
                        ctWaitHandle.WaitOne(100);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure here ends polling for good; GetData then sees the task completed and
                // stops waiting.
                logger.Log("Data polling failure.", "Service");
            }
        }

        public void SetCellConstant(double _cellConstant)
        {
            lock (sync)
            {
                cellConstant = _cellConstant;
            }
        }

        public void SetSampleLength(double _sampleLength)
        {
            lock (sync)
            {
                sampleLength = _sampleLength;
            }
        }

        public void SetSlotMultiplier(int _slotMultiplier)
        {
            lock (sync)
            {
                slotMultiplier = _slotMultiplier;
            }
        }

        /// <summary>
        /// Blocks the caller until the polling loop has answered this request, checking the flag
        /// every 100 ms. Example: with maxAgeInSeconds 2 and a base temperature timestamped 100, a
        /// pass at time 102.5 re-reads everything, while a pass at 101 just confirms the old
        /// snapshot. If the polling task has ended, it returns whatever snapshot was last stored.
        /// </summary>
        public DilData GetData(double maxAgeInSeconds, bool getAllData = false)
        {
            DilData _data = null;
            lock (sync)
            {
                getAll = getAllData;
                maxTime = maxAgeInSeconds;
                // Clearing the flag in the same locked block that sets the new age keeps an
                // earlier pass from counting as the answer to this request.
                dataReady = false;
            }
            while (true)
            {
                lock (sync)
                {
                    if (dataReady)
                        break;
                }
                if (task.IsCompleted)
                    break;
                Thread.Sleep(100);
            }

            lock (sync)
            {
                _data = data;
            }
            return _data;
        }

        /// <summary>
        /// One polling pass. It copies the requested age under the lock, and if the stored snapshot
        /// is older, builds a complete new DilData from instrument and dilatometer calls, publishes
        /// it, sets dataReady and resets the age to infinity.
        /// </summary>
        private void Retrieve(IInstrument instrument)
        {
            var timestamp = timestampProvider.GetTime();
            double maxTimeCopy;
            lock (sync)
            {
                maxTimeCopy = maxTime;
            }
            // If the temperature read failed last time its timestamp is 0, so the next request
            // with a finite age reads everything again.
            if (timestamp - data.base_temperature_ts > maxTimeCopy)
            {
                var _data = new DilData();
                try
                {
                    double _v;
                    QDInstrumentBase.TemperatureStatus _tStat;
                    double _t;
                    // A return of 0 counts as success; on failure these fields keep their
                    // defaults.
                    if (instrument.GetTemperatureEx(out _v, out _tStat, out _t) == 0)
                    {
                        _data.base_temperature = _v;
                        _data.base_temperature_status = _tStat;
                        _data.base_temperature_ts = _t;
                    }
                    QDInstrumentBase.ChamberStatus _cStat;
                    if (instrument.GetChamberEx(out _cStat, out _t) == 0)
                    {
                        _data.chamber_status = _cStat;
                        _data.chamber_status_ts = _t;
                    }
                    double _f;
                    QDInstrumentBase.FieldStatus _fStat;
                    if (instrument.GetFieldEx(out _f, out _fStat, out _t) == 0)
                    {
                        _data.field = _f;
                        _data.field_status = _fStat;
                        _data.field_ts = _t;
                    }
                    if (getAll)
                    {
                        double _spt, _r;
                        int _sg;
                        if (instrument.GetTemperatureSetpoint(out _spt, out _r, out _sg) == 0)
                        {
                            _data.temperature_setpoint = _spt;
                        }

                    }
                    ProbeState _pState;
                    // A failed probe query still publishes a value, Unknown, rather than the
                    // enum's default.
                    if (dilatometer.GetProbeState(out _pState, out _t))
                    {
                        _data.probe_state_ts = _t;
                        _data.probe_status = _pState;
                    }
                    else
                    {
                        _data.probe_status = ProbeState.Unknown;
                    }

                    PIDMode _pMode;
                    if (dilatometer.GetPIDMode(out _pMode, out _t))
                    {
                        _data.pid_mode_ts = _t;
                        _data.pid_mode = _pMode.ToString();
                    }
                    else
                    {
                        _data.pid_mode = "Unknown";
                    }

                    DilPackedData package;
                    if (dilatometer.GetDilPackedData(out package, out _t))
                    {
                        _data.dil_datablock_ts = _t;

                        lock (sync)
                        {
                            // Converts the thermometer resistance in the data block to a
                            // temperature through the calibration table; without a table the cell
                            // temperature is NaN.
                            if (TableInterp != null)
                            {
                                _data.cell_temperature = TableInterp._YofX(package.th_res);
                            }
                            else
                            {
                                _data.cell_temperature = double.NaN;
                            }
                        }
                        // The three imbalance stages are summed into one fractional value.
                        _data.fractional_imbalance = package.tap_imbal + package.coarse_imbal + package.fine_imbal;
                        lock (sync)
                        {
                            if (slotMultiplier != 0)
                            {
                                // Example: slot multiplier 2, cell constant 0.5, fractional
                                // imbalance 0.001 and sample length 5 give 2 × 0.5 × 0.001 / 5 =
                                // 0.0002. A cell constant or sample length still at NaN makes the
                                // result NaN.
                                _data.linear_imbalance = slotMultiplier * cellConstant * _data.fractional_imbalance / sampleLength;
                            }
                            else
                            {
                                _data.linear_imbalance = double.NaN;
                            }
                        }
                    }
                    else
                    {
                        // Without a data block, the block timestamp falls back to the local time
                        // of this pass, and every derived value is NaN.
                        _data.dil_datablock_ts = timestamp;
                        _data.cell_temperature = double.NaN;
                        _data.fractional_imbalance = double.NaN;
                        _data.linear_imbalance = double.NaN;
                    }
                }
                catch (Exception ex)
                {
                    // A thrown call still falls through to publishing, so the caller receives
                    // whatever fields were filled before the failure.
                    logger.Log("Data polling failure with exception: " + ex.Message, "Retrieve");
                }

                lock (sync)
                {
                    data = _data;
                    dataReady = true;
                    maxTime = double.PositiveInfinity;
                }
            }
            else
            {
                lock (sync)
                {
                    // If GetData posted a new age after the copy was taken, this pass judged
                    // against the old one and must not signal; the next pass re-checks with the
                    // new age.
                    if (maxTime == maxTimeCopy)
                        dataReady = true;
                }
            }
        }
    }
}
