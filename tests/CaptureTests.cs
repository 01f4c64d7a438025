/*
 * Starts DilCapture in continuous mode on a simulated instrument seeded at 250 K, drives it over
 * its command port, and then reads the JSON rows it wrote. The steps run in order: poll status
 * until the port answers, inject an event, let it record for four seconds, abort, wait for exit,
 * and only then read the output.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dilatometer.Tests
{
    public class CaptureTests
    {
        [Fact]
        public void DilCaptureStartedAsTheServerDoesWritesInstrumentAndBridgeRows()
        {
            var dir = Programs.NewWorkDir();
            // The run's own instrument, already at 250 K. A decimal-comma locale: the rows stay JSON.
            File.WriteAllText(Path.Combine(dir, "QDInstrument.state"), "tempSet 250\n");
            using (var process = Programs.Start("DilCapture.exe", "-port=33203 -output=\"out.sjson\" -errorLog=\"err.txt\" " +
                "-d=\"dump.txt\" -mode=\"continuous\" -noPrompt", dir, "de_DE.UTF-8"))
            try
            {
                // Retried up to 20 times half a second apart, because the port answers only once
                // start-up is done.
                var status = JObject.Parse(Programs.Command(33203, "GetStatus", 20));
                Assert.Equal("running", (string)status["acquisition_status"]);
                // Bus time: seconds since 1899-12-30, later than 2020.
                Assert.True((double)status["last_timestamp"] > 3.8e9);
                Programs.Command(33203, "AddData {\"event\":\"scan start\"}");
                Thread.Sleep(4000);
                Programs.Command(33203, "Abort");
                Assert.True(process.WaitForExit(10000));
            }
            finally
            {
                if (!process.HasExited) process.Kill();
            }

            // A row may end with a comma, which is trimmed before parsing.
            var rows = File.ReadAllLines(Path.Combine(dir, "out.sjson")).Select(l => JObject.Parse(l.TrimEnd(','))).ToList();
            Assert.Contains(rows, r => (double?)r["sys_temp"] == 250 && (int?)r["temperature_status"] == 1);
            Assert.Contains(rows, r => (string)r["event"] == "scan start" && (double)r["time"] > 3.8e9);
            var cycles = rows.Where(r => r["tap_imbal"] != null).Select(r => (long)r["cycle_count"]).ToList();
            // About two cycles a second, none missing.
            Assert.True(cycles.Count >= 4);
            // Counts must rise by one with no gaps: a run starting at 7 with five bridge rows must
            // read 7, 8, 9, 10, 11.
            Assert.Equal(Enumerable.Range(0, cycles.Count).Select(i => cycles[0] + i), cycles);
        }
    }
}
