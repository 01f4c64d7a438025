/*
 * Follows the same Accept-then-Create sequence as the hardware factory. The difference is that
 * each measurement gets a new SimWidget built on the timestamp provider, instead of a widget from
 * a widget provider. Create starts whichever measurement the last Visit stored and returns it.
 */
using DilatometerOptionController.Hardware;
using DilatometerOptionController.Toolchains;
using BRIRIREX.Logger.Interfaces;

namespace DilatometerOptionController.Measurement
{
    class SimMeasurementFactoryVisitor : IMeasurementFactoryVisitor
    {
        private readonly IDilatometerModule dilMod;
        private readonly IInstrumentProvider instrumentProvider;
        private readonly IDOCErrorLogger logger;
        private readonly IViewManager viewManager;
        private IMeasure measurement;
        /// <summary>
        /// The timestamp provider is used only to build the SimWidget handed to each measurement.
        /// </summary>
        private ITimestampProvider tsProvider;
        public SimMeasurementFactoryVisitor(IInstrumentProvider _instrumentProvider, IDilatometerModule _dilModule, IViewManager _viewManager, IDOCErrorLogger logger, ITimestampProvider tsProvider)
        {
            instrumentProvider = _instrumentProvider;
            dilMod = _dilModule;
            viewManager = _viewManager;
            this.logger = logger;
            this.tsProvider = tsProvider;
        }

        public IMeasure Create()
        {
            // Create fails with a null reference if no Visit has stored a measurement first.
            measurement.StartMeasure();
            return measurement;
        }

        public void Visit(TempScanParams parms)
        {
            measurement = new TempScan(instrumentProvider, dilMod, new SimWidget(tsProvider), parms, viewManager, logger);
        }

        public void Visit(FieldScanParams parms)
        {
            measurement = new FieldScan(instrumentProvider, dilMod, new SimWidget(tsProvider), parms, viewManager, logger);
        }

        public void Visit(ContinuousMeasureParams parms)
        {
            measurement = new ContinuousMeasure(instrumentProvider, dilMod, new SimWidget(tsProvider), parms, viewManager, logger);
        }
    }
}
