using Autofac;
using BRIRIREX.Logger.Interfaces;
using DilatometerOptionController.Hardware;
using DilatometerOptionController.Measurement;
using MELSADEX;
using PelroZo.QDInstrument;

namespace DilatometerOptionController
{
    /// <summary>
    /// The registrations for -s: the simulated instrument and dilatometer module, and measurements
    /// whose capture widget is a SimWidget, which starts no program.
    /// </summary>
    internal class DOCSimModule : DOCModuleBase
    {
        public DOCSimModule(string _systemPath, QDInstrumentBase.QDInstrumentType _instrumentType)
            : base(_systemPath, _instrumentType)
        {
        }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterType<TimestampProvider>().As<ITimestampProvider>().SingleInstance();
            builder.RegisterType<SimDilatometerModule>().As<IDilatometerModule>().InstancePerLifetimeScope();
            builder.RegisterType<SimInstrumentProvider>().As<IInstrumentProvider>()
                .WithParameter("instType", instrumentType).InstancePerLifetimeScope();
            builder.RegisterType<SimMeasurementFactoryVisitor>().As<IMeasurementFactoryVisitor>();
        }
    }
}
