using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using DilatometerOptionController;
using Newtonsoft.Json.Linq;
using QuantumDesign.QDInstrument;
using Xunit;
using Server = DilatometerOptionController.Remoting.RemoteServerInterface;

namespace Dilatometer.Tests
{
    /// <summary>
    /// Measurements through the server's remote interface on its real container, built in this process
    /// on a root of its own: the real module starts DilCapture.exe from the root's System folder and
    /// drives an instrument stand-in of its own (state file); the simulation module runs on SimWidget.
    /// </summary>
    public class MeasurementTests : IDisposable
    {
        readonly string root = Programs.NewWorkDir();
        IContainer container;
        Server server;

        void StartServer(bool simulate)
        {
            var system = Path.Combine(root, "System");
            foreach (var dir in new[] { "System", "Standards", "Calibrations/Cells", "Calibrations/Probes" })
                Directory.CreateDirectory(Path.Combine(root, dir));
            foreach (var file in Directory.GetFiles(Programs.SystemDir))
                File.Copy(file, Path.Combine(system, Path.GetFileName(file)));
            Environment.SetEnvironmentVariable("QDINSTRUMENT_STATE", Path.Combine(root, "QDInstrument.state"));
            var builder = new ContainerBuilder();
            var type = QDInstrumentBase.QDInstrumentType.UserDefinedDIM;
            builder.RegisterModule(simulate ? (Module)new DOCSimModule(system, type) : new DOCModule(system, type));
            container = builder.Build();
            server = new Server((OptionController)container.Resolve<IOptionController>());
            Assert.Equal("null", server.CreateNewProject(Path.Combine(root, "project")));
        }

        // A scan left running by a failed test is ended with its capture process.
        public void Dispose()
        {
            server?.AbortMeasurement();
            container?.Dispose();
            Directory.Delete(root, true);
        }

        static string TempScan(string name, double end, double rate)
        {
            return "{\"Scan Name\":\"" + name + "\",\"Start Temperature\":300,\"End Temperature\":" + end + ",\"Rate\":" + rate + "}";
        }

        string WaitFor(params string[] states)
        {
            for (var watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < 90; Thread.Sleep(200))
            {
                var status = (string)JObject.Parse(server.GetMeasurementStatus())["Execution Status"];
                if (states.Contains(status)) return status;
            }
            throw new TimeoutException("the measurement never reached " + string.Join(", ", states));
        }

        /// <summary>The region's times, with the raw rows of the capture between them and just after.</summary>
        void AssertRegion(string name, string startEvent, string value, double endValue)
        {
            var region = JObject.Parse(server.GetMeasurementRegionProperties(name));
            double start = (double)region["Start Timestamp"], end = (double)region["End Timestamp"];
            var rows = File.ReadAllLines(Path.Combine(root, "project", "raw", "data.sjson"))
                .Select(l => JObject.Parse(l.TrimEnd(','))).ToList();
            Func<JObject, double> time = r => (double)r["time"];
            Assert.Contains(rows, r => (string)r["event"] == startEvent && time(r) >= start && time(r) < end);
            Assert.True(rows.Count(r => r["tap_imbal"] != null && time(r) > start && time(r) < end) >= 2);
            // The instrument had reached the end setpoint when the region ended.
            Assert.Equal(endValue, (double)rows.First(r => r[value] != null && time(r) >= end)[value]);
        }

        [Fact]
        public void TemperatureScanRunsToItsEndAndOnlyOneScanRunsAtATime()
        {
            StartServer(false);
            Assert.Equal("null", server.StartScanT(TempScan("T1", 299, 20)));
            WaitFor("waiting for temperature", "waiting for time", "running", "cleaning up");
            Assert.Contains("a scan is already running", server.StartScanT(TempScan("T2", 299, 20)));
            WaitFor("pending");
            AssertRegion("T1", "TEMPSCANSTART", "sys_temp", 299);
        }

        [Fact]
        public void FieldScanRunsToItsEnd()
        {
            StartServer(false);
            Assert.Equal("null", server.StartScanH("{\"Scan Name\":\"H1\",\"Start Field\":0,\"End Field\":400,\"Rate\":200}"));
            WaitFor("pending");
            AssertRegion("H1", "FIELDSCANSTART", "field", 400);
        }

        [Fact]
        public void AbortMeasurementEndsARunningScanAndItsCapture()
        {
            StartServer(false);
            // A ramp of 50 minutes.
            server.StartScanT(TempScan("T1", 250, 1));
            WaitFor("running");
            Assert.Equal("null", server.AbortMeasurement());
            // pending: the capture process has exited.
            Assert.Equal("pending", WaitFor("pending", "running", "cleaning up"));
            Assert.True((double)JObject.Parse(server.GetMeasurementRegionProperties("T1"))["End Timestamp"] > 0);

            // Aborted while it waits for its start temperature, a scan stops its capture with no
            // end event and no region.
            Assert.Equal("null", server.StartScanT("{\"Scan Name\":\"T2\",\"Start Temperature\":100,\"End Temperature\":99,\"Rate\":20}"));
            WaitFor("waiting for temperature");
            Assert.Equal("null", server.AbortMeasurement());
            WaitFor("pending");
            Assert.Equal("null", server.GetMeasurementRegionProperties("T2"));
            Assert.Single(File.ReadAllLines(Path.Combine(root, "project", "raw", "data.sjson")), l => l.Contains("TEMPSCANEND"));
        }

        /// <summary>
        /// Right after the simulated server starts, the limits are the instrument's: only the end
        /// temperature is out of them.
        /// </summary>
        [Fact]
        public void ScanParametersOutsideTheInstrumentLimitsAreRejected()
        {
            StartServer(true);
            var errors = JArray.Parse(server.ValidateScanTParams(TempScan("T1", 500, 20)));
            Assert.Equal("End Temperature is outside of limits. Temperature setpoint must be between 1.8K and 400K.", (string)Assert.Single(errors)["Message"]);
            Assert.Contains("Invalid parameters", server.StartScanT(TempScan("T1", 500, 20)));
        }
    }
}
