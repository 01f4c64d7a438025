/*
 * Starts the option controller as a separate mono process on a private copy of the System folder
 * and drives it over .NET remoting, one process per test through the nested Server class. Server
 * copies the files, seeds a cell table, a probe directory and a reference standard, launches the
 * process and polls until the chamber status stops reading "unknown". Dispose asks for Shutdown,
 * kills the process if it lingers and deletes the root. Remote replies are JSON text, often "null"
 * on success and an error object or array on failure, which Call parses for the assertions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Newtonsoft.Json.Linq;
using RemoteServerInterface;
using Xunit;

namespace Dilatometer.Tests
{
    /// <summary>
    /// The server process, started as the README starts it, on a copy of out/Dilatometer/System in a
    /// temp root, called over remoting on port 9988 as the COM adapter calls it. Each root has the
    /// cell C1 (its thermometer table: 0 ohm is 300 K, 1000 ohm is 10 K), the probe P1 and a standard.
    /// </summary>
    public class ServerTests
    {
        static ServerTests()
        {
            // Done in the static constructor so it runs once per AppDomain, since registering a
            // second channel with the same name throws a RemotingException; the null sink provider
            // selects the default formatter.
            ChannelServices.RegisterChannel(new TcpClientChannel("ServerTests", null), false);
        }

        internal sealed class Server : IDisposable
        {
            public readonly string Root = Programs.NewWorkDir();
            /// <summary>
            /// Activator.GetObject only builds a proxy and does not connect, so calls through it
            /// throw until the process listens on port 9988, which the constructor's retry loop
            /// relies on; every Server uses this fixed URL, so each test here keeps one Server
            /// alive at a time.
            /// </summary>
            public readonly IRemoteServerInterface Remote = (IRemoteServerInterface)Activator.GetObject(
                typeof(IRemoteServerInterface), "tcp://localhost:9988/RemoteServerInterface");
            public readonly Process Process;

            public Server(string mode)
            {
                // A recursive copy that keeps relative paths but leaves out the log and the
                // initialization file, so the process starts without them and writes its log into
                // this root's System folder.
                foreach (var file in Directory.GetFiles(Programs.SystemDir, "*", SearchOption.AllDirectories)
                         .Where(f => !f.EndsWith("doclog.txt") && !f.EndsWith("DOCInitialization.txt")))
                {
                    // Substring drops SystemDir and the separator after it, so SystemDir/a/b.cfg
                    // becomes Root/System/a/b.cfg.
                    var copy = Path.Combine(Root, "System", file.Substring(Programs.SystemDir.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                // These directories are what the server later lists as cell C1 and probe P1; the
                // cell's thermometer table goes into cache.
                foreach (var dir in new[] { "Standards", "Calibrations/Cells/C1/versions", "Calibrations/Cells/C1/cache", "Calibrations/Probes/P1/versions" })
                    Directory.CreateDirectory(Path.Combine(Root, dir));
                // The two points give a straight line of slope -0.29 K per ohm, so a reading of R
                // ohm maps to 300 - 0.29 * R kelvin, the formula the region test checks against.
                File.WriteAllText(Path.Combine(Root, "Calibrations/Cells/C1/cache/therm.dat"), "0 300\n1000 10\n");
                // The INFO line supplies the description "Copper", and the second data row (300,
                // 16.5) is the value read back by the standards test.
                File.WriteAllText(Path.Combine(Root, "Standards/copper.dat"),
                    "[Header]\nINFO,description:Copper\n[Data]\nTemperature (K),Expansion (ppm/K)\n10,0.1\n300,16.5\n");
                // The mode is passed straight through, so "" starts the server without -s and "-s"
                // starts it simulated.
                var info = new ProcessStartInfo("mono", "DilatometerOptionController.exe " + mode)
                {
                    WorkingDirectory = Path.Combine(Root, "System"),
                    UseShellExecute = false
                };
                // MONO_IOMAP=all makes Mono match file paths case-insensitively and accept
                // backslash separators.
                info.EnvironmentVariables["MONO_IOMAP"] = "all";
                // The instrument state file lives in this root, so each Server starts from its own
                // state and Dispose removes it with the rest.
                info.EnvironmentVariables["QDINSTRUMENT_STATE"] = Path.Combine(Root, "instrument.state");
                Process = Process.Start(info);
                // Until it answers and has read the instrument (-s reports no chamber for 2 s).
                for (int tries = 0; tries < 100; tries++)
                {
                    // Up to 100 tries 300 ms apart, about 30 s. Exceptions are swallowed only
                    // while the process runs, so a server that has exited makes the constructor
                    // throw at once, while one that never answers just ends the loop and fails at
                    // the test's first call.
                    try { if ((string)Call(r => r.GetChamberStatus())["Chamber"] != "unknown") break; }
                    catch (Exception) when (!Process.HasExited) { }
                    Thread.Sleep(300);
                }
            }

            /// <summary>
            /// JToken.Parse turns "null" into a null-valued token and an error array into a JArray,
            /// so callers can index Message or Severity directly.
            /// </summary>
            public JToken Call(Func<IRemoteServerInterface, string> call)
            {
                return JToken.Parse(call(Remote));
            }

            public void Dispose()
            {
                // Skipped when the process has already exited, as after StartsServesAndShutsDown's
                // own Shutdown; a failing remote call is ignored so the wait and cleanup still
                // run.
                try { if (!Process.HasExited) Remote.Shutdown(); }
                catch (Exception) { }
                // Allows 20 s for a clean exit before Kill, so a hung server cannot keep the
                // root's files open.
                if (!Process.WaitForExit(20000)) Process.Kill();
                Process.Dispose();
                // Deleted only after the process has ended, because its working directory and log
                // are inside the root.
                Directory.Delete(Root, true);
            }
        }

        /// <summary>
        /// Current-calibration JSON for C1 with the given cell constant and the table therm.dat
        /// written by the constructor.
        /// </summary>
        internal static string C1(int constant)
        {
            return "{\"Serial Number\":\"C1\",\"Cell Constant\":" + constant + ",\"Thermometer Table ID\":\"therm.dat\"}";
        }

        /// <summary>
        /// Sample-cell JSON tied to cell C1 and probe P1; the server names a new entry after the
        /// description.
        /// </summary>
        internal static string Sample(string description, int length)
        {
            return "{\"Description\":\"" + description + "\",\"Sample Length\":" + length +
                   ",\"Cell Serial Number ID\":\"C1\",\"Probe Serial Number ID\":\"P1\"}";
        }

        /// <summary>
        /// As a new user tries it from the README, in both modes: a project, the cell's first
        /// calibration, a sample-cell property with that cell, the calibrations and the chamber
        /// status read back, and Shutdown ends the process.
        /// </summary>
        [Theory, InlineData("-s"), InlineData("")]
        public void StartsServesAndShutsDown(string mode)
        {
            using (var server = new Server(mode))
            {
                Assert.Equal("null", server.Remote.CreateNewProject(Path.Combine(server.Root, "Project")));
                Assert.Equal("null", server.Remote.SetCellCalibration(C1(2)));
                // An empty name creates a new entry, and the reply is the name the server gave it.
                Assert.Equal("Sample", server.Remote.SetSampleCellProperties("", Sample("Sample", 3)));
                // There is one version only: the calibration just set, stored as the current file.
                var calibration = Assert.Single(server.Call(r => r.GetListOfCellCalibrations("null")));
                Assert.Equal("C1/versions/calibration_current.cfg", (string)calibration["File Path"]);
                Assert.Equal("closed", (string)server.Call(r => r.GetChamberStatus())["Chamber"]);
                // After Shutdown the process must exit within 20 s with code 0; Dispose then finds
                // it exited and skips its own Shutdown.
                Assert.Equal("null", server.Remote.Shutdown());
                Assert.True(server.Process.WaitForExit(20000));
                Assert.Equal(0, server.Process.ExitCode);
            }
        }

        [Fact]
        public void HelpNamesTheOptions()
        {
            // Runs in SystemDir itself, since --help starts no server and needs no private root;
            // ReadToEnd returns once the process closes its output.
            var info = new ProcessStartInfo("mono", "DilatometerOptionController.exe --help")
            {
                WorkingDirectory = Programs.SystemDir,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(info))
                Assert.Contains("-s, --sim, --simulate", process.StandardOutput.ReadToEnd());
        }

        /// <summary>
        /// Projects created, closed, opened and listed as recent; a failed create or open names its
        /// cause and leaves the current project where it was.
        /// </summary>
        [Fact]
        public void KeepsProjects()
        {
            using (var server = new Server("-s"))
            {
                string p1 = Path.Combine(server.Root, "P1"), p2 = Path.Combine(server.Root, "P2");
                Assert.Equal("null", server.Remote.CreateNewProject(p1));
                // The second create makes P2 current, and the failed calls below must leave it so.
                Assert.Equal("null", server.Remote.CreateNewProject(p2));
                Assert.True(Directory.Exists(Path.Combine(p2, "samplecellproperties")));
                // A failed create returns a single error object, whereas OpenProject returns an
                // array, hence the [0] below.
                Assert.Contains("already exists", (string)server.Call(r => r.CreateNewProject(p1))["Message"]);
                Assert.Equal("Fatal", (string)server.Call(r => r.CreateNewProject(""))["Severity"]);
                Assert.Contains("does not exist", (string)server.Call(r => r.OpenProject(Path.Combine(server.Root, "none")))[0]["Message"]);
                // The root exists but is not a project, and it is reported with the same "does not
                // exist" text as a missing path.
                Assert.Contains("does not exist", (string)server.Call(r => r.OpenProject(server.Root))[0]["Message"]);
                Assert.Equal(p2, server.Remote.GetCurrentProjectPath());

                Assert.Equal("null", server.Remote.CloseProject());
                // A successful open returns an empty error array, not "null".
                Assert.Equal("[]", server.Remote.OpenProject(p1));
                Assert.Equal(p1, server.Remote.GetCurrentProjectPath());
                Assert.Equal(new[] { p1, p2 }, server.Call(r => r.GetRecentProjects()).ToObject<string[]>());
            }
        }

        /// <summary>
        /// Sample-cell properties checked, made (named from the description), edited and listed;
        /// setting one sends its cell's current calibration, length and slot to the hardware.
        /// </summary>
        [Fact]
        public void KeepsSampleCellPropertiesAndSendsTheCellCalibration()
        {
            using (var server = new Server("-s"))
            {
                server.Remote.CreateNewProject(Path.Combine(server.Root, "P"));
                // Written straight to the current file, with cell constant 2, instead of through
                // SetCellCalibration.
                File.WriteAllText(Path.Combine(server.Root, "Calibrations/Cells/C1/versions/calibration_current.cfg"), C1(2));
                // Before any sample cell is set the hardware has no cell table, so the cell
                // temperature reads NaN.
                Assert.Equal("NaN", (string)server.Call(r => r.GetLastStatusRecord(0))["cell_temperature"]);

                var errors = server.Call(r => r.ValidateSampleCellProperties("{\"Cell Serial Number ID\":\"C9\"}"));
                Assert.Equal(new[] { "Probe serial number ID must be defined.", "The cell serial number 'C9' does not exist." },
                             errors.Select(e => (string)e["Message"]));
                // Invalid properties make Set return a null string, not the text "null".
                Assert.Null(server.Remote.SetSampleCellProperties("", "{\"Description\":\"S\"}"));
                Assert.Equal("S", server.Remote.SetSampleCellProperties("", Sample("S", 3)));
                // A second entry with the same description gets the suffix " (1)".
                Assert.Equal("S (1)", server.Remote.SetSampleCellProperties("", Sample("S", 3)));
                // Passing an existing name edits that entry in place and returns the same name.
                Assert.Equal("S", server.Remote.SetSampleCellProperties("S", Sample("S", 4)));
                Assert.Equal(4.0, (double)server.Call(r => r.GetSampleCellProperties("S"))["Sample Length"]);
                Assert.Equal(new[] { "S", "S (1)" }, server.Call(r => r.GetListOfSampleCellProperties()).ToObject<string[]>().OrderBy(s => s));
                // The current entry is still the last one created; editing "S" did not make it
                // current.
                Assert.Equal("S (1)", server.Remote.GetCurrentSampleCellPath());

                var status = server.Call(r => r.GetLastStatusRecord(0));
                // With C1's table sent, the cell temperature reads 300 K, the table's value at 0
                // ohm.
                Assert.Equal(300.0, (double)status["cell_temperature"]);
                Assert.Equal(0.0, (double)status["linear_imbalance"]);
            }
        }

        /// <summary>
        /// Regions checked against the raw data the indexer has read and against each other; a
        /// saved region takes its field and temperatures from the records around it, through its
        /// sample's cell table.
        /// </summary>
        [Fact]
        public void KeepsRegionsWithinTheRawData()
        {
            using (var server = new Server("-s"))
            {
                var project = Path.Combine(server.Root, "P");
                server.Remote.CreateNewProject(project);
                File.WriteAllText(Path.Combine(server.Root, "Calibrations/Cells/C1/versions/calibration_current.cfg"), C1(2));
                server.Remote.SetSampleCellProperties("", Sample("S", 3));
                // Whole seconds counted from the epoch built here, one second past now, so row i
                // gets time t0 + i.
                double t0 = Math.Floor((DateTime.UtcNow - new DateTime(1899, 12, 30)).TotalSeconds) + 1;
                // Ten rows at t0+1 to t0+10 with field 100 * i and th_res 100 * i + 0.5; for i = 3
                // that is field 300 and th_res 300.5.
                File.WriteAllLines(Path.Combine(project, "raw", "data.sjson"), Enumerable.Range(1, 10)
                    .Select(i => "{\"time\":" + (t0 + i) + ",\"field\":" + 100 * i + ",\"th_res\":" + 100 * i + ".5},"));
                var index = new FileInfo(Path.Combine(project, "raw", "data.idx"));
                // Polls up to 50 times 200 ms, about 10 s, until the indexer has written data.idx
                // and it has reached the length the loop checks.
                for (int i = 0; i < 50 && (!index.Exists || index.Length < 160); i++, index.Refresh())
                    Thread.Sleep(200);
                Func<string, double, double, string> region = (name, start, end) =>
                    "{\"Name\":\"" + name + "\",\"Start Timestamp\":" + start + ",\"End Timestamp\":" + end + ",\"Region Type\":\"vsT\"}";

                // The rows end at t0+10, so an end at t0+11 lies past the raw data.
                Assert.Contains("End point is later", (string)server.Call(r => r.ValidateMeasurementRegionProperties(region("L", t0 + 2, t0 + 11)))[0]["Message"]);
                Assert.Equal("R", server.Remote.SetMeasurementRegionProperties("", region("R", t0 + 3, t0 + 6)));
                // O (t0+5 to t0+8) overlaps R (t0+3 to t0+6) and W (t0+2 to t0+7) encloses it;
                // both are refused with a null reply and left out of the list.
                Assert.Null(server.Remote.SetMeasurementRegionProperties("", region("O", t0 + 5, t0 + 8)));
                Assert.Null(server.Remote.SetMeasurementRegionProperties("", region("W", t0 + 2, t0 + 7)));
                Assert.Equal(new[] { "R" }, server.Call(r => r.GetListOfMeasurementRegions()).ToObject<string[]>());
                var saved = server.Call(r => r.GetMeasurementRegionProperties("R"));
                Assert.Equal("S", (string)saved["Sample Properties ID"]);
                // The end field comes from the row at t0+6: 100 * 6 = 600.
                Assert.Equal(600.0, (double)saved["End Field"]);
                // The start uses th_res 300.5 at t0+3 through C1's table, 300 - 0.29 * 300.5 =
                // 212.855 K; the end uses 600.5 at t0+6, giving 125.855 K.
                Assert.Equal(300 - 0.29 * 300.5, (double)saved["Start Temperature"], 6);
                Assert.Equal(300 - 0.29 * 600.5, (double)saved["End Temperature"], 6);
            }
        }

        /// <summary>
        /// Cell and probe calibrations: a new one archives the current under the date it holds, an
        /// archived one is read and set again (revert), the versions list with the dates their files
        /// hold, an unknown serial number is refused; standards listed and read.
        /// </summary>
        [Fact]
        public void KeepsCalibrationsAndStandards()
        {
            using (var server = new Server("-s"))
            {
                Assert.Equal("[\"C1\"]", server.Remote.GetListOfCells());
                Assert.Equal("[\"P1\"]", server.Remote.GetListOfProbes());
                Assert.Equal("null", server.Remote.SetCellCalibration(C1(2)));
                // Archived names hold the time to the second, as the probe names below show, so
                // the pause keeps the two sets from falling in the same second.
                Thread.Sleep(1100);
                Assert.Equal("null", server.Remote.SetCellCalibration(C1(3)));
                var archived = server.Call(r => r.GetListOfCellCalibrations("null")).Select(v => (string)v["File Path"]).Single(p => !p.EndsWith("current.cfg"));
                var old = server.Remote.GetCellCalibration(archived);
                Assert.Equal(2.0, (double)JToken.Parse(old)["Cell Constant"]);
                // Setting the old calibration again archives the constant-3 one, so three versions
                // remain: two archives and the current one.
                Assert.Equal("null", server.Remote.SetCellCalibration(old));
                Assert.Equal(2.0, (double)server.Call(r => r.GetCellCalibration("C1/versions/calibration_current.cfg"))["Cell Constant"]);
                Assert.Equal(3, server.Call(r => r.GetListOfCellCalibrations("null")).Count());
                // A "[]" argument gives an empty list, while "null" gives every version.
                Assert.Equal("[]", server.Remote.GetListOfCellCalibrations("[]"));
                Assert.Contains("'C9' does not exist", (string)server.Call(r => r.SetCellCalibration("{\"Serial Number\":\"C9\"}"))["Message"]);

                // Each set archives the previous current file under the Date it holds, so a Date
                // of yyyy-MM-ddTHH:mm:ss becomes calibration_yyyyMMdd-HHmmss.cfg; the third call
                // has no Date, and the last assertion checks the one the server stores against the
                // listed Version Date.
                foreach (var date in new[] { ",\"Date\":\"2020-01-02T03:04:05\"", ",\"Date\":\"2021-01-02T03:04:05\"", "" })
                    Assert.Equal("null", server.Remote.SetProbeCalibration("{\"Serial Number\":\"P1\",\"Coax Capacitance\":2" + date + "}"));
                var probes = server.Call(r => r.GetListOfProbeCalibrations("null"));
                Assert.Equal(new[] { "P1/versions/calibration_20200102-030405.cfg", "P1/versions/calibration_20210102-030405.cfg", "P1/versions/calibration_current.cfg" },
                             probes.Select(v => (string)v["File Path"]).OrderBy(p => p));
                Assert.Equal((DateTime)probes.Single(v => ((string)v["File Path"]).EndsWith("current.cfg"))["Version Date"],
                             (DateTime)server.Call(r => r.GetProbeCalibration("P1/versions/calibration_current.cfg"))["Date"]);

                // The listing gives each standard's description and path; a path with no table
                // reads back as "null".
                var standard = Assert.Single(server.Call(r => r.GetListOfReferenceTables()));
                Assert.Equal("Copper", (string)standard["description"]);
                // Data[1][1] is the second data row's second column, 16.5 from copper.dat.
                Assert.Equal(16.5, (double)server.Call(r => r.GetReferenceTable((string)standard["path"]))["Table"]["Data"][1][1]);
                Assert.Equal("null", server.Remote.GetReferenceTable("none.dat"));
            }
        }

        /// <summary>
        /// Instrument status, the chamber opened and closed (closing first), room temperature, the
        /// self-test (no cell table: the cell temperature fails) and a client's line in the log.
        /// </summary>
        [Fact]
        public void ReportsStatusAndRunsChamberCommands()
        {
            using (var server = new Server("-s"))
            {
                Assert.Equal("Plugged_in", (string)server.Call(r => r.GetLastStatusRecord(0))["probe_status"]);
                // Each read waits 600 ms first, so successive reads follow the chamber's progress.
                Func<string> chamber = () => { Thread.Sleep(600); return (string)server.Call(r => r.GetChamberStatus())["Chamber"]; };
                Assert.Equal("null", server.Remote.OpenChamber());
                Assert.Equal("open", chamber());
                Assert.Equal("null", server.Remote.CloseChamber());
                // Up to 20 reads are kept until the first "closed"; the next line requires at
                // least one "closing" and nothing else, since Single throws on an empty list.
                var seen = Enumerable.Range(0, 20).Select(i => chamber()).TakeWhile(c => c != "closed").ToList();
                Assert.Equal("closing", seen.Distinct().Single());
                Assert.Equal("closed", chamber());
                Assert.Equal("null", server.Remote.GoToRoomTemperature());
                Assert.Equal("atRoomTemp", (string)server.Call(r => r.GetChamberStatus())["Temperature"]);

                var results = server.Call(r => r.RunCellAndProbeTest());
                // Of the four tests, the first fails because no cell table has been sent, and the
                // third reports the probe.
                Assert.Equal(new[] { "fail", "pass", "pass", "pass" }, results.Select(t => (string)t["disposition"]));
                Assert.Equal("Probe plugged in", (string)results[2]["message"]);

                server.Remote.LogError("a client's line");
                var log = Path.Combine(server.Root, "System", "doclog.txt");
                // The line can reach the log after the call returns, so the file is polled up to
                // 25 times 200 ms; the client's text follows the LogError Fatal prefix.
                for (int i = 0; i < 25 && !File.ReadAllText(log).Contains("LogError Fatal a client's line"); i++)
                    Thread.Sleep(200);
                Assert.Contains("LogError Fatal a client's line", File.ReadAllText(log));
            }
        }
    }
}
