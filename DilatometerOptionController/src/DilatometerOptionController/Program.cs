/*
 * Starts the option controller. It parses the command line, opens a local-only remoting endpoint,
 * and picks an instrument type from the install path or the initialization settings. It then
 * builds the dependency container with either the simulated or the hardware module and runs a
 * form-less message loop, keeping the controller resolved from the container in a static field.
 * The icon object is displayed before the loop starts and disposed however the loop ends.
 */
using Autofac;

using DilatometerOptionController.Remoting;

using Mono.Options;

using PelroZo.QDInstrument;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;



namespace DilatometerOptionController
{
    static class Program
    {

        /// <summary>
        /// Public and static, so it is reachable from anywhere in the process; it is set once
        /// inside the lifetime scope in Main.
        /// </summary>
        public static IOptionController controller;

        [STAThread]
        static void Main(string[] args)
        {
            bool show_help = false;
            bool simulate = false;


            // Each switch sets its flag when present; a value of null, as for a switch written
            // with a trailing minus, leaves it false.
            var options = new OptionSet {
                { "?|help|h", "displays help text", v => show_help = v != null },
                { "s|sim|simulate", "runs Option Controller in SimulationMode", v=> simulate = v != null }
            };

            List<string> extra;
            try
            {
                // Arguments that match no option are returned in extra rather than rejected.
                extra = options.Parse(args);

                if (show_help)
                {
                    ShowHelp(options);
                    return;
                }
            }
            catch (OptionException e)
            {
                Console.Write("Dilatometer Option Controller: ");
                Console.WriteLine(e.Message);
                Console.WriteLine("Try `DilatometerOptionController --help' for more information.");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);


            // rejectRemoteRequests makes the channel on port 9988 accept connections only from
            // this machine.
            var channelProperties = new Dictionary<string, object>
            {
                { "name", "tcp" },
                { "port", 9988 },
                { "rejectRemoteRequests", true }
            };
            TcpServerChannel remotingChannel = new TcpServerChannel(channelProperties, null);
            // Mono cannot secure a tcp channel; elsewhere the channel stays secured.
            ChannelServices.RegisterChannel(remotingChannel, Type.GetType("Mono.Runtime") == null);
            // SingleCall creates a new RemoteServerInterface object for each remote call, so no
            // state survives between calls.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Remoting.RemoteServerInterface), "RemoteServerInterface", WellKnownObjectMode.SingleCall);



            // Kept when no directory marker matches in simulation.
            QDInstrumentBase.QDInstrumentType type = QDInstrumentBase.QDInstrumentType.UserDefinedDIM;
            // The instrument type is inferred from the upper-cased path of the directory derived
            // from the application base directory, so the markers match regardless of case.
            var cd = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory);
            var d = cd.FullName;
            var dUpper = d.ToUpper();


            var ini = new DOCInitializationManager(d);
            //Simulate Dilatometer flag should be used for DCV testing during development and not end users
            //simulate dilatometer means that we never try to back door in and use actual instrument.
            if (simulate)
            {
                // find instrument type
                if (dUpper.Contains("QDPPMS"))
                {
                    type = QDInstrumentBase.QDInstrumentType.QDPPMS;
                }
                else if (dUpper.Contains("QDVERSALAB"))
                {
                    type = QDInstrumentBase.QDInstrumentType.VersaLab;
                }
                else if (dUpper.Contains("QDSQUIDVSM"))
                {
                    type = QDInstrumentBase.QDInstrumentType.MPMS;
                }
                else if (dUpper.Contains("QDDYNACOOL"))
                {
                    type = QDInstrumentBase.QDInstrumentType.DynaCool;
                }
            }
            else
            {
                var platform = ini.GetPlatform();
                // Outside simulation only one marker selects a specific type, and only when the
                // platform setting is not State Machine; every other case uses the user-defined
                // type.
                if (dUpper.Contains("QDPPMS") && platform != "State Machine")
                {
                    type = QDInstrumentBase.QDInstrumentType.PPMS;
                }
                else
                {
                    type = QDInstrumentBase.QDInstrumentType.UserDefinedDIM;
                }
            }


            // setup container 
            var builder = new ContainerBuilder();
            // The chosen module decides which implementations back the controller; both receive
            // the same directory and instrument type.
            if (simulate)
                builder.RegisterModule(new DOCSimModule(d, type));
            else
                builder.RegisterModule(new DOCModule(d, type));
            var container = builder.Build();

            var DOC = new DOCIcon();

            try {
                using (var scope = container.BeginLifetimeScope()) {
                    // Resolved inside the scope, so disposing the scope after the message loop
                    // ends also disposes the disposable components it created.
                    controller = scope.Resolve<IOptionController>();
                    DOC.Display();
                    // Start the message loop for Windows Forms (stub) app.
                    Application.Run();
                }

            }
            finally {
                // Runs even if resolution or the message loop throws, so the icon is always
                // released.
                DOC.Dispose();
            }
        }

        /// <summary>
        /// Prints the assembly name, the assembly version and the file version before the usage
        /// line and the option descriptions.
        /// </summary>
        static void ShowHelp(OptionSet p)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string assemblyVersion = assembly.GetName().Version.ToString();
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);

            Console.WriteLine("Assembly = " + assembly.GetName().Name);
            Console.WriteLine("Software Version = " + assemblyVersion);
            Console.WriteLine("File Version = " + fileVersionInfo.FileVersion);

            Console.WriteLine("Usage: DilatometerOptionController [OPTIONS] ");
            Console.WriteLine();
            Console.WriteLine("Options:");
            p.WriteOptionDescriptions(Console.Out);
        }
    }
}
