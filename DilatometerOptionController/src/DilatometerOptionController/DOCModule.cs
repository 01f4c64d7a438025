using Autofac;
using BRIRIREX.CANBus;
using BRIRIREX.CANBus.Interfaces;
using BRIRIREX.Logger.Interfaces;
using DilatometerOptionController.Hardware;
using DilatometerOptionController.Measurement;
using PelroZo.QDInstrument;

namespace DilatometerOptionController
{
    /// <summary>
    /// The registrations for running on the instrument: the dilatometer module on the CAN bus, whose
    /// clock is also the server's timestamp provider, because DilCapture stamps the raw data with it.
    /// </summary>
    internal class DOCModule : DOCModuleBase
    {
        public DOCModule(string _systemPath, QDInstrumentBase.QDInstrumentType _instrumentType)
            : base(_systemPath, _instrumentType)
        {
        }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            // The bus logs its errors to doclog.txt; its per-message debug output is left off.
            builder.Register(c => new CANBus(c.Resolve<IInfoLogger>())).As<ICANBus>().As<ITimestampProvider>()
                .InstancePerLifetimeScope();
            builder.RegisterType<DilatometerModule>().As<IDilatometerModule>().InstancePerLifetimeScope();
            builder.RegisterType<InstrumentProvider>().As<IInstrumentProvider>()
                .WithParameter("instType", instrumentType).InstancePerLifetimeScope();
            builder.RegisterType<MeasurementFactoryVisitor>().As<IMeasurementFactoryVisitor>();
        }
    }
}
