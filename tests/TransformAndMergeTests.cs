/*
 * Runs the MVTransform and MVMerge programs on small .dat files in fresh work directories and
 * checks the rows they write. One-shot runs must exit with code 0 and leave a finished output.
 * Continuous runs listen on a port, are polled with GetStatus until they report "tracking", are
 * fed new input rows and are stopped with Abort, with a Kill in finally if they outlive the test.
 * DataRows reads the data rows of each output, and WaitFor polls the continuous runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Dilatometer.Tests
{
    public class TransformAndMergeTests
    {
        /// <summary>
        /// The smallest header these inputs use: two DATATYPE lines and the [Data] marker, after
        /// which each test writes its column-name line.
        /// </summary>
        const string DatHeader = "[Header]\nDATATYPE,TIME,1\nDATATYPE,COMMENT,2\n[Data]\n";

        /// <summary>
        /// Skips the [Data] line and the column-name line after it; in a file without [Data],
        /// IndexOf gives -1 and only the first line is skipped.
        /// </summary>
        static string[] DataRows(string datFile)
        {
            var lines = File.ReadAllLines(datFile);
            return lines.Skip(Array.IndexOf(lines, "[Data]") + 2).ToArray();
        }

        /// <summary>
        /// Checks every 100 ms and fails the test after 20 s.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 20000, "condition not reached");
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The program must reply "Aborting" and exit within 10 s.
        /// </summary>
        static void Abort(Process process, int port)
        {
            Assert.Equal("Aborting", Programs.Command(port, "Abort"));
            Assert.True(process.WaitForExit(10000));
        }

        [Fact]
        public void MVTransformOneShotAppliesArithmeticIfParamsGlobalAndInterpolate()
        {
            var dir = Programs.NewWorkDir();
            File.WriteAllText(Path.Combine(dir, "table.dat"), "[Header]\n[Data]\nT (K),Dilation (ppm),Coeff\n200,0,1\n300,10,2\n400,30,4\n");
            // Uses CRLF line endings; the three PARAMS rows set gain to 2, which replaces the
            // global's initial 1.
            File.WriteAllText(Path.Combine(dir, "in.dat"), DatHeader.Replace("\n", "\r\n") + "Time Stamp (sec),Comment,Temp (K),Dil (ppm)\r\n" +
                "1000,BEGIN:PARAMS,,\r\n1000,gain=2,,\r\n1000,END:PARAMS,,\r\n1001,,350,10\r\n1002,,250,20\r\n");
            File.WriteAllText(Path.Combine(dir, "t.cfg"), "{\"register\":{\"row\":[{\"name\":\"s\",\"out\":\"Scaled\"},{\"name\":\"hot\",\"out\":\"Hot\"},{\"name\":\"c\",\"out\":\"Coeff\"}]," +
                "\"global\":[{\"name\":\"gain\",\"in\":\"gain\",\"init\":\"1\"}]},\"transform\":[\"sequence\"," +
                "[\"setrowitem\",\"s\",[\"add\",[\"mult\",[\"getrowitemfloat\",\"_dil\"],[\"getglobalfloat\",\"gain\"]],1]]," +
                "[\"setrowitem\",\"hot\",[\"if\",\"gt\",[\"getrowitemfloat\",\"_temp\"],300,\"yes\",\"no\"]]," +
                "[\"setrowitem\",\"c\",[\"interpolate\",[\"getrowitemfloat\",\"_temp\"],\"table.dat\",0,2]]]}");

            Assert.Equal(0, Programs.Run("MVTransform.exe", "-c=t.cfg -i=in.dat -o=out.dat -d=dump.txt -e=err.txt -m=one-shot -noPrompt", dir));

            Assert.Contains("Time Stamp (sec),Comment,Temp (K),Dil (ppm),Scaled,Hot,Coeff", File.ReadAllLines(Path.Combine(dir, "out.dat")));
            // Skip(3) passes the three PARAMS rows, which the output keeps. For row 1001, Scaled
            // is 10 * 2 + 1 = 21, Hot is yes as 350 > 300, and Coeff interpolates 350 between
            // 300→2 and 400→4 in table.dat's first and third columns, giving 3; row 1002 gives 41,
            // no and 1.5.
            Assert.Equal(new[] { "1001,,350,10,21,yes,3", "1002,,250,20,41,no,1.5" }, DataRows(Path.Combine(dir, "out.dat")).Skip(3));

            // Without pass-through: two items read one column, and an item with an empty "out"
            // has no column.
            File.WriteAllText(Path.Combine(dir, "r.cfg"), "{\"params\":{\"init_for_passthrough\":false},\"register\":{\"row\":[" +
                "{\"name\":\"a\",\"in\":\"Temp (K)\",\"out\":\"T\"},{\"name\":\"b\",\"in\":\"Temp (K)\",\"out\":\"\"},{\"name\":\"d\",\"in\":\"Dil (ppm)\",\"out\":\"D\"}]," +
                "\"global\":[]},\"transform\":[\"sequence\"]}");
            Assert.Equal(0, Programs.Run("MVTransform.exe", "-c=r.cfg -i=in.dat -o=r.dat -d=dump2.txt -e=err2.txt -m=one-shot -noPrompt", dir));
            // Only T and D appear: b reads the same column as a but has no output, and the input
            // columns are not passed through.
            Assert.Contains("T,D", File.ReadAllLines(Path.Combine(dir, "r.dat")));
            Assert.Equal(new[] { "350,10", "250,20" }, DataRows(Path.Combine(dir, "r.dat")).Skip(3));
        }

        [Fact]
        public void MVMergeOneShotMergesByTimeWithRenamedAndDroppedColumns()
        {
            var dir = Programs.NewWorkDir();
            File.WriteAllText(Path.Combine(dir, "a.dat"), DatHeader + "Time Stamp (sec),Comment,Temp (K),Dil (ppm)\n1000,,300,1\n1002,,302,2\n");
            File.WriteAllText(Path.Combine(dir, "b.dat"), DatHeader + "Time Stamp (sec),Comment,Temp (K),Field (Oe)\n1001,note,301,10\n1003,,303,20\n");
            // Both inputs' Temp merge into one renamed column, prefix1 marks Dil from input 1, and
            // Field from input 2 has no out and is dropped.
            File.WriteAllText(Path.Combine(dir, "m.cfg"), "{\"params\":{\"prefix1\":\"A:\"},\"outputs\":[{\"out\":\"Sample Temp (K)\",\"in1\":\"Temp (K)\",\"in2\":\"Temp (K)\"},{\"in2\":\"Field (Oe)\"}]}");

            Assert.Equal(0, Programs.Run("MVMerge.exe", "-c=m.cfg -input1=a.dat -input2=b.dat -o=out.dat -d=dump.txt -e=err.txt -m=one-shot -noPrompt", dir));

            var output = File.ReadAllLines(Path.Combine(dir, "out.dat"));
            // TIME type 2 matches the time column's place, second after Comment.
            Assert.Contains("DATATYPE,TIME,2", output);
            Assert.Contains("Comment,Time Stamp (sec),Sample Temp (K),A:Dil (ppm)", output);
            // Rows interleave by time stamp, with empty cells for columns the other input lacks;
            // b's comment stays on its row.
            Assert.Equal(new[] { ",1000,300,1", "note,1001,301,", ",1002,302,2", ",1003,303," }, DataRows(Path.Combine(dir, "out.dat")));

            // An empty comment output name leaves the comment column out.
            File.WriteAllText(Path.Combine(dir, "m.cfg"), "{\"params\":{\"comment_output_name\":\"\"}}");
            Programs.Run("MVMerge.exe", "-c=m.cfg -input1=a.dat -input2=b.dat -o=out.dat -d=dump.txt -e=err.txt -m=one-shot -noPrompt", dir);
            Assert.Contains("Time Stamp (sec),A.Temp (K),A.Dil (ppm),B.Temp (K),B.Field (Oe)", File.ReadAllLines(Path.Combine(dir, "out.dat")));
            Assert.Equal(new[] { "1000,300,1,,", "1001,,,301,10", "1002,302,2,,", "1003,,,303,20" }, DataRows(Path.Combine(dir, "out.dat")));
        }

        [Fact]
        public void MVTransformContinuousReportsTrackingOnceCaughtUpAndFollowsTheInput()
        {
            var dir = Programs.NewWorkDir();
            var input = Path.Combine(dir, "in.dat");
            File.WriteAllText(input, DatHeader + "Time Stamp (sec),Comment,Temp (K)\n1,,300\n");
            File.WriteAllText(Path.Combine(dir, "t.cfg"), "{\"register\":{\"row\":[{\"name\":\"d\",\"out\":\"Double\"}],\"global\":[]}," +
                "\"transform\":[\"setrowitem\",\"d\",[\"mult\",[\"getrowitemfloat\",\"_temp\"],2]]}");
            using (var process = Programs.Start("MVTransform.exe", "-port=33231 -c=t.cfg -i=in.dat -o=out.dat -d=dump.txt -e=err.txt -m=continuous -noPrompt", dir))
            try
            {
                Programs.Command(33231, "GetStatus", 20);
                // Polls until the status reply matches this exact text, which the test name takes
                // as the program having caught up with its input.
                WaitFor(() => Programs.Command(33231, "GetStatus") == "{\"pipeline_status\" : \"tracking\"}");
                // A row appended to the watched input must produce its output row, 310 * 2 = 620.
                File.AppendAllText(input, "2,,310\n");
                WaitFor(() => DataRows(Path.Combine(dir, "out.dat")).Contains("2,,310,620"));
                Assert.Equal("1,,300,600", DataRows(Path.Combine(dir, "out.dat"))[0]);
                Abort(process, 33231);
            }
            finally
            {
                // Runs before the using disposes the process, so a failed assertion does not leave
                // it running.
                if (!process.HasExited) process.Kill();
            }
        }

        [Fact]
        public void MVMergeContinuousHoldsRowsUntilTheOtherGrowingInputCatchesUp()
        {
            var dir = Programs.NewWorkDir();
            var a = Path.Combine(dir, "a.dat");
            File.WriteAllText(a, DatHeader + "Time Stamp (sec),Comment,X\n1000,,1\n");
            File.WriteAllText(Path.Combine(dir, "b.dat"), DatHeader + "Time Stamp (sec),Comment,Y\n1001,,2\n");
            File.WriteAllText(Path.Combine(dir, "m.cfg"), "{\"params\":{}}");
            // Passes the inputs as -i1 and -i2 rather than the -input1 and -input2 of the one-shot
            // test.
            using (var process = Programs.Start("MVMerge.exe", "-port=33232 -c=m.cfg -i1=a.dat -i2=b.dat -o=out.dat -d=dump.txt -e=err.txt -m=continuous -noPrompt", dir))
            try
            {
                Programs.Command(33232, "GetStatus", 20);
                WaitFor(() => Programs.Command(33232, "GetStatus") == "{\"pipeline_status\" : \"tracking\"}");
                // b's row at 1001 waits: a may still bring an older one.
                Assert.Equal(new[] { ",1000,1," }, DataRows(Path.Combine(dir, "out.dat")));
                File.AppendAllText(a, "1002,,3\n");
                // Once a reaches 1002, nothing older than b's 1001 can still come from a, so both
                // rows are written.
                WaitFor(() => DataRows(Path.Combine(dir, "out.dat")).Length == 3);
                Assert.Equal(new[] { ",1000,1,", ",1001,,2", ",1002,3," }, DataRows(Path.Combine(dir, "out.dat")));
                Abort(process, 33232);
            }
            finally
            {
                if (!process.HasExited) process.Kill();
            }
        }
    }
}
