/*
 * Keeps at most one current measurement and answers questions about it. CreateScan builds a
 * measurement through the factory visitor and records its parameters in ScanHistory, but does not
 * start it. The other calls forward to the current measurement. Instrument temperature and magnet
 * limits are read on first access and then cached.
 */
using System;
using DilatometerOptionController.Hardware;
using DilatometerOptionController.Measurement;
using DilatometerOptionController.Toolchains;
using DilatometerOptionController.Records;
using DilatometerOptionController.IO.Project;

namespace DilatometerOptionController {
    internal interface IMeasurementManager {
        TemperatureLimits TempLimits { get; }
        MagnetLimits FieldLimits { get; }
        History ScanHistory { get; }

        bool IsScanRunning();
        bool CreateScan(MeasureParamsBase parms);
        Type GetScanType();
        void EndScan();
        void AbortScan();
        MeasureStatus GetStatus();
    }

    internal class MeasurementManager : IMeasurementManager {

        private readonly IMeasurementFactoryVisitor factoryVisitor = null;
        private IMeasure scan = null;
        private IDOCErrorLogger logger;
        private readonly IInstrumentProvider instrumentProvider;

        /// <summary>
        /// Set after the first read whatever the instrument calls return, so the limits are never
        /// read again.
        /// </summary>
        bool limitsInitialized = false;
        TemperatureLimits tempLimits = null;
        MagnetLimits fieldLimits = null;

        public MeasurementManager(IInstrumentProvider instrumentProvider, IMeasurementFactoryVisitor _factoryVisitor, IDOCErrorLogger logger) {
            this.factoryVisitor = _factoryVisitor;
            this.instrumentProvider = instrumentProvider;
            this.logger = logger;
            ScanHistory = new History();
        }

        private void InitializeLimits() {
            double min_temp, max_temp, min_rate, max_rate;
            double max_field;
            using (var instrument = instrumentProvider.GetInstrument()) {

                instrument.GetTempLimits(out min_temp,out max_temp,out min_rate,out max_rate);
                tempLimits = new TemperatureLimits(min_temp,max_temp,min_rate,max_rate);

                // The temperature rates were already copied into tempLimits before min_rate and
                // max_rate are reused here.
                instrument.GetMagnetLimits(out max_field,out min_rate,out max_rate);
                fieldLimits = new MagnetLimits(max_field,min_rate,max_rate);
            }
            limitsInitialized = true;
        }

        public TemperatureLimits TempLimits { get { if ( ! limitsInitialized ) InitializeLimits(); return tempLimits; } }
        public MagnetLimits FieldLimits { get { if ( ! limitsInitialized ) InitializeLimits(); return fieldLimits; } }

        public History ScanHistory { get; private set; }

        public bool IsScanRunning() {
            // Depends on the capture process, so a created scan that has not started, or whose
            // capture has stopped, counts as not running and can be replaced.
            return scan != null && scan.IsCaptureRunning();
        }

        public bool CreateScan(MeasureParamsBase parms) {
            bool scanCreated = false;
            if ( ! IsScanRunning()) {
                // Accept hands the typed parameters to the visitor, which Create then uses; a null
                // result leaves the current scan and history unchanged.
                parms.Accept(factoryVisitor);
                var newmeas = factoryVisitor.Create();
                if ( newmeas != null ) {
                    scan = newmeas;
                    // History keeps only the latest parameters for each scan type.
                    if ( GetScanType() == typeof(TempScan)) {
                        ScanHistory.lastTempScan = (TempScanParams)parms;
                    } else if ( GetScanType() == typeof(FieldScan)) {
                        ScanHistory.lastFieldScan = (FieldScanParams)parms;
                    } else if ( GetScanType() == typeof(ContinuousMeasure)) {
                        ScanHistory.lastContinuousMeasure = (ContinuousMeasureParams)parms;
                    }
                    scanCreated = true;
                }
            }
            return scanCreated;
        }

        public Type GetScanType() {
            // Throws NullReferenceException before any scan has been created.
            return scan.GetMeasureType();
        }

        public void EndScan() {
            // Ending is skipped when the capture is not running.
            if ( scan != null && scan.IsCaptureRunning() ) {
                scan.EndMeasure();
            }
        }

        public void AbortScan() {
            if ( scan != null && scan.IsCaptureRunning() ) {
                scan.AbortMeasure();
            }
        }

        public MeasureStatus GetStatus() {
            MeasureStatus stat = null;
            if ( scan != null ) {
                stat = scan.GetStatus();
            }
            // Null when no scan has been created.
            return stat;
        }
    }
}
