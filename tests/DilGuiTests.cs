using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Autofac;
using DilatometerOptionController;
using DilGui.Model;
using DilGui.Model.DataContainers;
using DilGui.Sequences;
using QuantumDesign.QDInstrument;
using RemoteServerInterface;
using Xunit;

namespace Dilatometer.Tests
{
    /// <summary>
    /// DilGui's client of the server, DocCommunicator, over remoting on 127.0.0.1 as MainWindow
    /// connects it; and the sequence commands' file lines. No WPF type is touched.
    /// Runs alone: the server's records share a static cache that two controllers built at once
    /// would both change.
    /// </summary>
    [Collection("DilGui")]
    public class DilGuiTests
    {
        static readonly TcpChannel Channel = Register();

        static TcpChannel Register()
        {
            // Its own name: a proxy used before any channel is registered (ServerTests.Server, taken
            // without ServerTests' static constructor) makes Mono register its default "tcp" channel.
            var channel = new TcpChannel(new Hashtable { { "name", "DilGuiTests" }, { "port", 0 }, { "rejectRemoteRequests", true } }, null, null);
            ChannelServices.RegisterChannel(channel, false);
            return channel;
        }

        static DocCommunicator Connect(string url)
        {
            return new DocCommunicator((IRemoteServerInterface)Activator.GetObject(typeof(IRemoteServerInterface), url));
        }

        /// <summary>
        /// The server's own remote interface on a controller from its container with the simulation
        /// module, as Program.Main builds it for -s, served over the channel on 127.0.0.1.
        /// </summary>
        static void WithServer(Action<DocCommunicator, string> test)
        {
            string root = Programs.NewWorkDir();
            foreach (var dir in new[] { "System", "Standards", "Calibrations/Cells", "Calibrations/Probes" })
                Directory.CreateDirectory(Path.Combine(root, dir));
            var builder = new ContainerBuilder();
            builder.RegisterModule(new DOCSimModule(Path.Combine(root, "System"), QDInstrumentBase.QDInstrumentType.UserDefinedDIM));
            using (var container = builder.Build())
            using (var scope = container.BeginLifetimeScope())
            {
                string uri = "RemoteServerInterface" + Guid.NewGuid().ToString("N");
                RemotingServices.Marshal(new global::DilatometerOptionController.Remoting.RemoteServerInterface((OptionController)scope.Resolve<IOptionController>()), uri);
                test(Connect(Channel.GetUrlsForUri(uri)[0]), root);
            }
        }

        /// <summary>As MainModel's new-project and open-project handlers drive it.</summary>
        static void CreateAndOpen(DocCommunicator doc, string project)
        {
            Assert.Empty(doc.CreateNewProject(project));
            Assert.Empty(doc.OpenProject(project));
            Assert.Equal(project, doc.GetCurrentProjectPath());
        }

        [Fact]
        public void CreatesAndOpensAProject()
        {
            WithServer((doc, root) =>
            {
                string project = Path.Combine(root, "Project");
                Assert.Empty(doc.CloseProject());
                Assert.Null(doc.GetMeasurementStatus());

                var errors = doc.OpenProject(Path.Combine(root, "missing"));
                Assert.Equal("Fatal", Assert.Single(errors).Severity.ToString());

                CreateAndOpen(doc, project);
            });
        }

        [Fact]
        public void AnswersBecomeContainersAndErrorLists()
        {
            WithServer((doc, root) =>
            {
                TemperatureScanContainer scan = doc.GetDefaultScanTParams();
                Assert.Equal(300.0, scan.TempStart);
                Assert.Equal(AcquisitionMode.Standard, scan.Mode);

                var results = doc.RunCellAndProbeTest();
                Assert.Contains(results, r => r.Message == "Probe plugged in" && r.Dispostion.ToString() == "pass");

                var errors = doc.CalcCellConstParams(new CalcCellConstContainer());
                Assert.StartsWith("CalcCellConstParams failed", Assert.Single(errors).Message);
            });
        }

        [Theory]
        [InlineData("TEM \"cool\" \"slow run\" 300.000 10.000 2.000 2 1 0.250 1", "TEM \"cool\" From 300.000K To 10.000K at 2.000K/min")]
        [InlineData("MSM \"up\" \"\" 0.000 10000.000 50.000 1 2 1 0.500 0", "MSM \"up\" From 0.000Oe To 10000.000Oe at 50.000Oe/sec")]
        [InlineData("CON \"run\" \"\" 1 2 15.000 0", "CON \"run\" Start")]
        public void SequenceLinesReadBackAsWritten(string fileLine, string editorLine)
        {
            SequenceCommandBase cmd = fileLine.StartsWith("TEM") ? new SeqCmdThermalExpansionMeas(null)
                : fileLine.StartsWith("MSM") ? (SequenceCommandBase)new SeqCmdMagnetostrictionMeas(null) : new SeqCmdContinuousMeas(null);

            Assert.True(cmd.ParseCommandString(fileLine));
            Assert.Equal(fileLine, cmd.GetFileString());
            Assert.Equal(editorLine, cmd.GetEditorString());
        }

        /// <summary>
        /// The server started as the README starts it, on port 9988, driven as MainModel drives it:
        /// create a project, open it.
        /// </summary>
        [Fact]
        public void CreatesAndOpensAProjectOnTheServer()
        {
            using (var server = new ServerTests.Server("-s"))
                CreateAndOpen(new DocCommunicator(server.Remote), Path.Combine(server.Root, "Project"));
        }
    }

    [CollectionDefinition("DilGui", DisableParallelization = true)]
    public class DilGuiCollection
    {
    }
}
