/*
 * Runs the built MVFilter.exe and DilSlicer.exe as separate processes through the Programs helper,
 * each in a fresh work folder, feeding them input and config files written here and asserting on
 * the .dat files they write. One-shot runs are checked by exit code and output rows. Continuous
 * runs take the files they are given, are driven over a local port with GetStatus, Pause, Resume
 * and Abort, and each test kills its process in a finally block if it is still running.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Dilatometer.Tests
{
    public class FilterAndSlicerTests
    {
        /// <summary>
        /// Returns the rows after the column-name line that follows "[Data]"; if there is no
        /// "[Data]" line, IndexOf gives -1, so only the first line is skipped.
        /// </summary>
        static string[] DataRows(string datFile)
        {
            var lines = File.ReadAllLines(datFile);
            return lines.Skip(System.Array.IndexOf(lines, "[Data]") + 2).ToArray();
        }

        [Fact]
        public void MVFilterOneShotWritesMeanMedianAndRate()
        {
            var dir = Programs.NewWorkDir();
            var lines = new List<string> { "[Header]", "DATATYPE,TIME,1", "DATATYPE,COMMENT,2", "[Data]", "Time Stamp (sec),Comment,Temp (K),Dil (ppm)" };
            // Two rows a second from 1000 to 1020; Temp rises 0.1 K a row and Dil cycles 10, 11,
            // 12.
            for (var i = 0; i <= 40; i++)
                lines.Add((1000 + i * 0.5) + ",," + (300 + 0.1 * i) + "," + (10 + i % 3));
            File.WriteAllLines(Path.Combine(dir, "in.dat"), lines);
            File.WriteAllText(Path.Combine(dir, "f.cfg"), "{\"params\":{\"output_interval_sec\":5},\"outputs\":[" +
                "{\"out\":\"Temp (K)\",\"filter\":\"mean\"},{\"out\":\"Dil median\",\"in\":\"Dil (ppm)\",\"filter\":\"median\"}," +
                "{\"out\":\"Temp Rate (K/sec)\",\"in\":\"Temp (K)\",\"filter\":\"rate\"}]}");

            Assert.Equal(0, Programs.Run("MVFilter.exe", "-c=f.cfg -i=in.dat -o=out.dat -d=dump.txt -e=err.txt -m=one-shot -noPrompt", dir));

            var output = File.ReadAllLines(Path.Combine(dir, "out.dat"));
            Assert.Contains("Time Stamp (sec),Comment,Temp (K),Dil median,Temp Rate (K/sec)", output);
            // Each row sits at the middle of a 5-second window: 1002.5 for 1000 to 1005, where
            // Temp is 300.5. The Dil median is 11 because the values cycle 10, 11, 12. The rate is
            // 0.1 K per 0.5 s, or 0.2 K/s.
            Assert.Equal(new[] { "1002.5,,300.5,11,0.2", "1007.5,,301.5,11,0.2", "1012.5,,302.5,11,0.2", "1017.5,,303.5,11,0.2" },
                DataRows(Path.Combine(dir, "out.dat")));

            // No comment column (the params check is off), and a time stamp placed after fewer
            // outputs than its input position: each still gives its rows.
            File.WriteAllText(Path.Combine(dir, "one.cfg"), "{\"params\":{\"output_interval_sec\":5},\"outputs\":[{\"out\":\"Temp (K)\",\"filter\":\"mean\"}]}");
            foreach (var header in new[] { "[Data]\nTime Stamp (sec),Temp (K)", "DATATYPE,COMMENT,1\n[Data]\nComment,Temp (K),Dil (ppm),Time Stamp (sec)" })
            {
                var columns = header.Split('\n').Last().Split(',');
                // Each row is built by mapping every column name in the header to its value, so
                // the values follow whatever column order the header uses; 21 rows cover 1000 to
                // 1010, giving two output rows.
                File.WriteAllText(Path.Combine(dir, "in2.dat"), "[Header]\n" + header + "\n" + string.Join("\n", Enumerable.Range(0, 21).Select(i => string.Join(",", columns.Select(c =>
                    c == "Time Stamp (sec)" ? (1000 + i * 0.5).ToString() : c == "Temp (K)" ? (300 + 0.1 * i).ToString() : c == "Comment" ? "" : "1")))) + "\n");
                Assert.Equal(0, Programs.Run("MVFilter.exe", "-c=one.cfg -i=in2.dat -o=out2.dat -d=dump2.txt -e=err2.txt -m=one-shot -noPrompt", dir));
                var comment = columns[0] == "Comment";
                // Output columns are the comment column, then the outputs, then the time stamp,
                // even though the time stamp is the last input column.
                Assert.Contains(comment ? "Comment,Temp (K),Time Stamp (sec)" : "Time Stamp (sec),Temp (K)", File.ReadAllLines(Path.Combine(dir, "out2.dat")));
                Assert.Equal(comment ? new[] { ",300.5,1002.5", ",301.5,1007.5" } : new[] { "1002.5,300.5", "1007.5,301.5" }, DataRows(Path.Combine(dir, "out2.dat")));
            }

            // A setup that fails (two columns of one name) ends the run with the error logged.
            File.WriteAllLines(Path.Combine(dir, "in3.dat"), new[] { "[Header]", "[Data]", "Time Stamp (sec),Temp (K),Temp (K)", "1000,300,300" });
            // The exit code is not asserted here; only the error file's text is.
            Programs.Run("MVFilter.exe", "-c=one.cfg -i=in3.dat -o=out3.dat -d=dump3.txt -e=err3.txt -m=one-shot -noPrompt", dir);
            Assert.Contains("Filter Widget initialization failed", File.ReadAllText(Path.Combine(dir, "err3.txt")));
        }

        [Fact]
        public void MVFilterContinuousPassesAParamsSectionThatEndsInALaterRead()
        {
            var dir = Programs.NewWorkDir();
            var input = Path.Combine(dir, "in.dat");
            var rows = Enumerable.Range(0, 21).Select(i => (1000 + i * 0.5) + ",,300").ToList();
            // The first 11 rows reach 1005, then a params section opens without its END line, so
            // the filter must hold at the section until a later read completes it.
            File.WriteAllText(input, "[Header]\nDATATYPE,TIME,1\nDATATYPE,COMMENT,2\n[Data]\nTime Stamp (sec),Comment,Temp (K)\n" +
                string.Join("\n", rows.Take(11)) + "\n1005,BEGIN:PARAMS\n1005,gain=2\n");
            File.WriteAllText(Path.Combine(dir, "f.cfg"), "{\"params\":{\"output_interval_sec\":5},\"outputs\":[{\"out\":\"Temp (K)\",\"filter\":\"mean\"}]}");
            // Each continuous test uses its own port, so they do not collide if run together.
            using (var process = Programs.Start("MVFilter.exe", "-port=33204 -c=f.cfg -i=in.dat -o=out.dat -d=dump.txt -e=err.txt -m=continuous -noPrompt", dir))
            try
            {
                Programs.Command(33204, "GetStatus", 20);
                // Polls for up to 100 × 200 ms until the open section's gain line has been written
                // through to the output.
                for (var i = 0; i < 100 && !(File.Exists(Path.Combine(dir, "out.dat")) && DataRows(Path.Combine(dir, "out.dat")).Contains("1005,gain=2,")); i++)
                    System.Threading.Thread.Sleep(200);
                // Closes the section and supplies rows 1005.5 to 1010, enough to finish the second
                // 5-second window.
                File.AppendAllText(input, "1005,END:PARAMS\n" + string.Join("\n", rows.Skip(11)) + "\n");
                for (var i = 0; i < 100 && DataRows(Path.Combine(dir, "out.dat")).Length < 5; i++)
                    System.Threading.Thread.Sleep(200);
                // Params lines pass through in place with an empty Temp column, between the means
                // of the windows around them.
                Assert.Equal(new[] { "1002.5,,300", "1005,BEGIN:PARAMS,", "1005,gain=2,", "1005,END:PARAMS,", "1007.5,,300" }, DataRows(Path.Combine(dir, "out.dat")));
                Assert.Equal("Aborting", Programs.Command(33204, "Abort"));
            }
            finally
            {
                // Stops a process left running after a failed assertion, so it doesn't keep the
                // port or folder in use.
                if (!process.HasExited) process.Kill();
            }
        }

        [Fact]
        public void DilSlicerOneShotWritesRowsAndScanHeadersInTimeOrder()
        {
            var dir = Programs.NewWorkDir();
            var records = new List<string>();
            for (var i = 0; i <= 80; i++)
            {
                var t = 1000 + i * 0.5;
                // A gap in the bridge data: the slicer must go on after it.
                if (i < 50 || i > 60)
                    records.Add("{\"time\":" + t + ",\"cycle_count\":" + (100 + i) + ",\"tap_imbal\":3,\"coarse_imbal\":0.5,\"fine_imbal\":" + (0.001 * i) + ",\"loop_imbal\":0,\"th_res\":" + (1000 + i) + "}");
                // Temperature and field records arrive every second, 0.1 s after the matching
                // bridge record.
                if (i % 2 == 0)
                    records.Add("{\"time\":" + (t + 0.1) + ",\"sys_temp\":" + (300 + 0.1 * i) + ",\"temperature_status\":1,\"chamber_status\":2,\"chamber_pressure\":5,\"field_status\":1,\"field\":" + (10 * i) + ",\"mode\":1}");
            }
            File.WriteAllLines(Path.Combine(dir, "data.sjson"), records);
            File.WriteAllText(Path.Combine(dir, "slicer.cfg"), "{\"view_name\":\"raw\",\"scans\":[" +
                "{\"scan_start\":1005,\"scan_end\":1020,\"scan_header\":{\"cell_constant\":\"1.5\"}}," +
                "{\"scan_start\":1020.5,\"scan_end\":1040,\"scan_header\":{\"cell_constant\":\"1.6\"}}],\"run_config\":{\"time_pad\":5}}");

            Assert.Equal(0, Programs.Run("DilSlicer.exe", "-c=slicer.cfg -i=data.sjson -o=sliced.dat -d=dump.txt -e=err.txt -m=one-shot -noPrompt", dir));

            var rows = DataRows(Path.Combine(dir, "sliced.dat"));
            // Scan 1: rows 1010..1020 after its header; then scan 2's header; rows after the gap.
            Assert.Equal("1005,BEGIN:PARAMS", rows[0]);
            // 301.98 and 198 match a linear interpolation at 1010 between the records at 1009.1
            // (301.8, 180) and 1010.1 (302.0, 200). The Replace evens out float noise in a column
            // printed as 0.002.
            Assert.Equal("1010,,301.98,198,5,1,1,2,120,1020,2,20,3.52,0.002,3,0.5,0.02,0", rows[3].Replace("0.00199999999999978", "0.002"));
            // Rows 3 to 23 are the 21 half-second rows from 1010 to 1020, so row 23 is the one at
            // 1020.
            Assert.Equal("1020,", rows[23].Substring(0, 5));
            Assert.Equal("1020.5,BEGIN:PARAMS", rows[24]);
            // Rows starting with 103 lie after the gap, which shows the slicer went on past the
            // missing bridge data.
            Assert.True(rows.Skip(27).Count(r => r.StartsWith("103")) > 5);

            // A file that ends at a record's closing brace, with no line end: that record is read.
            File.WriteAllText(Path.Combine(dir, "end.sjson"), string.Join("\n", records.Take(63)));
            File.WriteAllText(Path.Combine(dir, "end.cfg"), "{\"view_name\":\"raw\",\"scans\":[{\"scan_start\":1005,\"scan_end\":1030,\"scan_header\":{}}],\"run_config\":{\"time_pad\":5}}");
            Assert.Equal(0, Programs.Run("DilSlicer.exe", "-c=end.cfg -i=end.sjson -o=end.dat -d=dump2.txt -e=err2.txt -m=one-shot -noPrompt", dir));
            // The first 63 records cover i 0 to 41: 42 bridge and 21 temperature records. The last
            // is the bridge record at 1020.5, and the last row, 1015.5, is time_pad before it.
            Assert.StartsWith("1015.5,", DataRows(Path.Combine(dir, "end.dat")).Last());
        }

        [Theory]
        [InlineData("MVFilter.exe", 33201, "{\"params\":{},\"outputs\":[{\"out\":\"v\",\"filter\":\"mean\",\"time_range\":2}]}")]
        [InlineData("DilSlicer.exe", 33202, "{\"view_name\":\"v\",\"scans\":[{\"scan_header\":{}}],\"run_config\":{\"time_pad\":5}}")]
        public void ContinuousProgramAnswersResetClientsAndEndsOnAbort(string exe, int port, string config)
        {
            var dir = Programs.NewWorkDir();
            File.WriteAllText(Path.Combine(dir, "x.cfg"), config);
            // in.dat is never written here, so the program is driven with no input present.
            using (var process = Programs.Start(exe, "-port=" + port + " -c=x.cfg -i=in.dat -o=out.dat -d=dump.txt -e=err.txt -m=continuous -noPrompt", dir))
            try
            {
                // The 20 passed to the first GetStatus is the only difference from the later
                // commands, which are sent once the process is answering.
                Assert.Contains("\"pipeline_status\" : \"starting_up\"", Programs.Command(port, "GetStatus", 20));
                Assert.Equal("Paused", Programs.Command(port, "Pause"));
                Assert.Contains("\"paused\"", Programs.Command(port, "GetStatus"));
                Assert.Equal("Resume", Programs.Command(port, "Resume"));
                Assert.Equal("Aborting", Programs.Command(port, "Abort"));
                // Abort must end the process within 10 seconds.
                Assert.True(process.WaitForExit(10000));
            }
            finally
            {
                // Kills the process if Abort did not end it or an assertion failed first.
                if (!process.HasExited) process.Kill();
            }
        }
    }
}
