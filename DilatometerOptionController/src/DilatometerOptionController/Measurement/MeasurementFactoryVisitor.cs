/*
 * Builds the measurement object that matches a parameter type, using the visitor pattern. The
 * caller passes this visitor to a params object's Accept, which calls the matching Visit overload.
 * That overload constructs a TempScan, FieldScan or ContinuousMeasure with the shared instrument,
 * dilatometer, view and logger services and a widget from the widget provider, then stores it.
 * Create then starts the stored measurement and returns it, so Accept must come before Create.
 */
using DilatometerOptionController.Hardware;
using DilatometerOptionController.Toolchains;

namespace DilatometerOptionController.Measurement
{

    class MeasurementFactoryVisitor : IMeasurementFactoryVisitor
    {
        private readonly IDilatometerModule dilMod;
        private readonly IInstrumentProvider instrumentProvider;
        private readonly IDOCErrorLogger logger;
        private readonly IViewManager viewManager;
        private readonly IWidgetProvider theWidgetProvider;
        /// <summary>
        /// Holds only the result of the most recent Visit; if Create runs before any Visit, this is
        /// null and the call fails.
        /// </summary>
        private IMeasure measurement;

        public MeasurementFactoryVisitor(IInstrumentProvider _instrumentProvider, IDilatometerModule _dilModule, IViewManager _viewManager, 
            IWidgetProvider _widgetProvider, IDOCErrorLogger logger)
        {
            instrumentProvider = _instrumentProvider;
            dilMod = _dilModule;
            viewManager = _viewManager;
            theWidgetProvider = _widgetProvider;
            this.logger = logger;
        }

        public IMeasure Create()
        {
            // Starting happens here rather than in Visit, so a measurement runs only when the
            // caller asks for it.
            measurement.StartMeasure();
            return measurement;
        }

        public void Visit(TempScanParams parms)
        {
            // Each Visit asks the provider for a widget at the moment the measurement is built.
            measurement = new TempScan(instrumentProvider, dilMod, theWidgetProvider.ProvideWidget(), parms, viewManager, logger);
        }

        public void Visit(FieldScanParams parms)
        {
            measurement = new FieldScan(instrumentProvider, dilMod, theWidgetProvider.ProvideWidget(), parms, viewManager, logger);
        }

        public void Visit(ContinuousMeasureParams parms)
        {
            measurement = new ContinuousMeasure(instrumentProvider, dilMod, theWidgetProvider.ProvideWidget(), parms, viewManager, logger);
        }

    }
}
