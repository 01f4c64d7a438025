using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using DilGui;
using DilGui.Model;
using DilGui.Sequences;
using RemoteServerInterface;
using Xunit;

namespace Dilatometer.Tests
{
    /// <summary>
    /// DilGui's client of the server, DocCommunicator, over remoting on 127.0.0.1 as MainWindow
    /// connects it; and the sequence commands' file lines. No WPF type is touched.
    /// </summary>
    public class DilGuiTests
    {
        static readonly TcpChannel Channel = Register();

        static TcpChannel Register()
        {
            var channel = new TcpChannel(new Hashtable { { "port", 0 }, { "rejectRemoteRequests", true } }, null, null);
            ChannelServices.RegisterChannel(channel, false);
            return channel;
        }

        static DocCommunicator Connect(string url)
        {
            return new DocCommunicator((IRemoteServerInterface)Activator.GetObject(typeof(IRemoteServerInterface), url));
        }

        /// <summary>DilGui's in-memory server, served over the channel under the server's URI.</summary>
        static DocCommunicator ConnectToFake()
        {
            string uri = "RemoteServerInterface" + Guid.NewGuid().ToString("N");
            RemotingServices.Marshal(new FakeRemoteServiceInterface(), uri);
            return Connect(Channel.GetUrlsForUri(uri)[0]);
        }

        [Fact]
        public void AnswersBecomeContainersAndErrorLists()
        {
            DocCommunicator doc = ConnectToFake();

            var sampleCells = doc.GetAllSampCellProps();
            Assert.Equal(new[] { "Fake Sample and Cell Prop 1", "Fake Sample and Cell Prop 2" }, new[] { sampleCells[0].SampleName, sampleCells[1].SampleName });

            string viewPath = doc.GetListOfViews(null)[0];
            BaseViewContainer view = doc.GetViewProperties(viewPath);
            Assert.IsType<ThermalExpansionViewContainer>(view);
            Assert.Equal(viewPath, view.Path);

            var errors = doc.ValidateSampleCellProperties(sampleCells[0]);
            Assert.Equal(3, errors.Count);
            Assert.Equal(DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional, errors[0].Severity);

            Assert.Empty(doc.CloseProject());
            Assert.Equal("", doc.GetCurrentProjectPath());
            Assert.Null(doc.GetSampleCellProperties("no such sample"));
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
        /// wait until it answers, create a project, open it.
        /// </summary>
        [Fact(Skip = "Needs the server serving over remoting (issue 6).")]
        public void CreatesAndOpensAProjectOnTheServer()
        {
            var info = new ProcessStartInfo("xvfb-run", "-a mono DilatometerOptionController.exe -s") { WorkingDirectory = Programs.SystemDir, UseShellExecute = false };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process server = Process.Start(info))
            {
                DocCommunicator doc = Connect("tcp://localhost:9988/RemoteServerInterface");
                for (int tries = 0; ; tries++)
                {
                    try { doc.GetCurrentProjectPath(); break; }
                    catch (Exception) when (tries < 300) { Thread.Sleep(100); }
                }
                string project = Path.Combine(Programs.NewWorkDir(), "Project");

                Assert.Empty(doc.CreateNewProject(project));
                Assert.Empty(doc.OpenProject(project));
                Assert.Equal(project, doc.GetCurrentProjectPath());

                doc.Shutdown();
                server.WaitForExit(30000);
            }
        }
    }
}
