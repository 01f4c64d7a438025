/*
 * Autofac module that wires the option controller's services to their implementations, passing the
 * system folder and its parent folder in as constructor values. Services marked
 * InstancePerLifetimeScope are shared within a lifetime scope, so every component resolved there
 * sees the same instance. These include the loggers, the project, toolchain and measurement
 * managers, and the option controller. All other registrations create a fresh instance on each
 * resolve. Load only records registrations; nothing is constructed until something is resolved
 * from the container.
 */
using Autofac;
using System.IO;
using DilatometerOptionController.Toolchains;
using Autofac.Builder;
using BRIRIREX.Logger;
using BRIRIREX.Logger.Interfaces;
using SystemWrapper.IO;
using DilatometerOptionController.Hardware;
using DilatometerOptionController.IO.Project;
using MELSADEX;
using MathNet.Numerics.Statistics;
using BRIRIREX.FileIO.Interfaces;
using BRIRIREX.Stream;
using BRIRIREX.Stream.Interfaces;
using PelroZo.QDInstrument;
using SystemWrapper;

namespace DilatometerOptionController
{
    internal class DOCModuleBase : Module
    {
        protected readonly string basePath;
        protected readonly string systemPath;
        protected readonly QDInstrumentBase.QDInstrumentType instrumentType;

        public DOCModuleBase(string _systemPath, QDInstrumentBase.QDInstrumentType _instrumentType)
        {
            systemPath = _systemPath;
            // basePath is the parent of systemPath, so a systemPath of DOC/System gives DOC. The
            // project and folder classes below receive this parent rather than systemPath.
            basePath = Directory.GetParent(systemPath).ToString();
            instrumentType = _instrumentType;
        }

        protected override void Load(ContainerBuilder builder)
        {
            // Registered under a name so that it is handed only to consumers that ask for
            // "logstamp_provider" by name, as InfoLogger's aTimeProvider parameter does next.
            builder.RegisterType<TimestampProvider>().Named<ITimestampProvider>("logstamp_provider");
            builder.RegisterType<InfoLogger>().As<IInfoLogger>().WithParameter((p, c) => p.Name == "aTimeProvider",
                                (p, c) => c.ResolveNamed<ITimestampProvider>("logstamp_provider"))
                .WithParameter("outfilePath", System.IO.Path.Combine(systemPath, "doclog.txt"))
                .InstancePerLifetimeScope();
            builder.RegisterType<DOCErrorLogger>().As<IDOCErrorLogger>().InstancePerLifetimeScope();
            builder.RegisterType<ProjectManager>().As<IProjectManager>().WithParameter("basePath", basePath)
                .InstancePerLifetimeScope();
            builder.RegisterType<ViewManager>().As<IViewManager>().InstancePerLifetimeScope();
            builder.RegisterType<ToolchainProvider>().As<IToolchainProvider>();
            builder.RegisterType<SocketClient>().As<ISocketClient>();
            builder.RegisterType<ProcessWrapper>().As<IProcessWrapper>();
            builder.RegisterType<WidgetComm>().As<IWidgetComm>();
            builder.RegisterType<WidgetBuilder>().As<IWidgetBuilder>();
            builder.RegisterType<ToolchainManager>().As<IToolchainManager>().InstancePerLifetimeScope();
            // WithParameter names must match the constructor parameter names exactly, such as
            // _systemPath here. Renaming a constructor parameter would stop the value from being
            // supplied.
            builder.RegisterType<ToolchainFactory>().As<IToolchainFactory>().WithParameter("_systemPath", systemPath);

            builder.RegisterType<WidgetProvider>().As<IWidgetProvider>()
                .WithParameter("instrumentType", instrumentType);
            builder.RegisterType<MeasurementManager>().As<IMeasurementManager>().InstancePerLifetimeScope();
            builder.RegisterType<CellConstGenFactory>().As<ICellConstGenFactory>()
                .WithParameter("systemPath", systemPath).InstancePerLifetimeScope();
            builder.RegisterType<CellConstantGenerator>().As<ICellConstantGenerator>();
            builder.RegisterType<DilatometerSystem>().As<IDilatometerSystem>().InstancePerLifetimeScope();
            builder.RegisterType<OptionController>().As<IOptionController>()
                .WithParameter("systemPath", systemPath)
                .InstancePerLifetimeScope();
            // Per-dependency registrations, so each baseline generation or interpolation job gets
            // its own object with its own task and cancellation source.
            builder.RegisterType<BaselineInterpolator>().As<IBaselineInterpolator>();
            builder.RegisterType<BaselineGenerationThread>().As<IBaselineGenerationThread>();
            // Autofac can build a Func<string, IDatFileWriter> from this registration, which lets
            // the baseline classes obtain one writer per output path. The string is passed in as a
            // typed parameter.
            builder.RegisterType<DatFileWriter>().As<IDatFileWriter>();
            builder.RegisterType<OutfileStream>().As<IOutStream>();
            builder.RegisterType<CellsFolder>().As<ICellsFolder>().WithParameter("basePath", basePath);
            builder.RegisterType<ProbesFolder>().As<IProbesFolder>().WithParameter("basePath", basePath);
            builder.RegisterType<TableInterpolation>().As<ITableInterpolation>();
            builder.RegisterType<DatfileRecordAccess.DatfileRecordAccess>().As<IDatfileRecordAccess>();
            builder.RegisterType<DatafileIndexer.DatafileIndexer>().As<IDatafileIndexer>();
            builder.RegisterType<DirectoryWrap>().As<IDirectoryWrap>();
            builder.RegisterType<FileWrap>().As<IFileWrap>();
            builder.RegisterType<ProjectRep>().As<IProjectRep>();
            // Repeats the CellsFolder and ProbesFolder registrations with identical parameters.
            // Autofac uses the latest registration as the default, so resolution is unchanged.
            builder.RegisterType<CellsFolder>().As<ICellsFolder>().WithParameter("basePath", basePath);
            builder.RegisterType<ProbesFolder>().As<IProbesFolder>().WithParameter("basePath", basePath);
            builder.RegisterType<StandardsFolder>().As<IStandardsFolder>().WithParameter("basePath", basePath);
            builder.RegisterType<DilatometerOptionFileIO>().As<IDilatometerOptionFileIO>();
            builder.RegisterType<DateTimeWrap>().As<IDateTimeWrap>();
        }
    }
}
