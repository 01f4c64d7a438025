/*
 * Drives the dilatometer server's remote interface end to end on a simulated instrument. Each test
 * gets a fresh work directory holding linked System programs, a cell and probe calibration, two
 * reference standards, a project, and two measure regions cut from synthetic raw records. Tests
 * then define views, baseline tables or a cell-constant calculation through JSON string calls.
 * They poll the server until the background work ends and check the results against numbers that
 * follow from the synthetic data. Generate and Column turn a finished view's .dat into headers and
 * numeric columns, and WaitFor caps every poll at 60 s.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using DilatometerOptionController;
using Newtonsoft.Json.Linq;
using QuantumDesign.QDInstrument;
using Xunit;

namespace Dilatometer.Tests
{
    /// <summary>
    /// Views, baseline tables and the cell constant through the server's remote interface on its
    /// simulation container: the chains run the built programs (and Templates) from System, which
    /// links to out/Dilatometer/System. Cell C1: constant 2, thermometer R = 2000 - 2 T.
    /// </summary>
    public class ViewTests : IDisposable
    {
        /// <summary>
        /// Cal is the pair of calibration IDs spliced into view, baseline and cell-constant JSON;
        /// it has no braces of its own, so callers insert it just before an object's closing brace.
        /// </summary>
        const string Cal = "\"Cell Calibration Table ID\":\"C1/versions/calibration_current.cfg\",\"Probe Calibration Table ID\":\"P1/versions/calibration_current.cfg\"";
        /// <summary>
        /// root is a new directory for every test, since xUnit builds a new instance of the class
        /// for each test.
        /// </summary>
        readonly string root = Programs.NewWorkDir(), project;
        readonly IContainer container;
        readonly DilatometerOptionController.Remoting.RemoteServerInterface server;
        /// <summary>
        /// t0 is the start of the first ramp, in whole seconds from the OLE Automation date epoch,
        /// rounded up and plus one so it lies after the current time.
        /// </summary>
        readonly double t0;

        public ViewTests()
        {
            // cp -rs rebuilds System's directory tree out of symbolic links to its files, so the
            // built programs are shared rather than copied.
            Process.Start("cp", "-rs " + Programs.SystemDir + " " + Path.Combine(root, "System")).WaitForExit();
            Write("Calibrations/Cells/C1/versions/calibration_current.cfg", "{\"Date\":\"2020-01-02T03:04:05\",\"Cell Constant\":2.0,\"Cell Capacitance\":0.0,\"Thermometer Table ID\":\"therm.dat\"}");
            // Both points satisfy R = 2000 - 2 T (1500 ohm at 250 K, 1300 ohm at 350 K), so th_res
            // from Records maps back to the ramp temperature.
            Write("Calibrations/Cells/C1/cache/therm.dat", "[Header]\n[Data]\nResistance (ohms),Temperature (K)\n1500,250\n1300,350\n");
            Write("Calibrations/Probes/P1/versions/calibration_current.cfg", "{\"Date\":\"2020-01-02T03:04:05\",\"Coax Capacitance\":1.0}");
            // Flat expansion of 16.5 and 4.5 ppm/K; ref1 is the Thermal Expansion reference, and
            // both serve as the two standards of the cell constant.
            Write("Standards/ref1.dat", "[Header]\n[Data]\nTemperature (K),Expansion (ppm/K)\n250,16.5\n350,16.5\n");
            Write("Standards/ref2.dat", "[Header]\n[Data]\nTemperature (K),Expansion (ppm/K)\n250,4.5\n350,4.5\n");
            var builder = new ContainerBuilder();
            builder.RegisterModule(new DOCSimModule(Path.Combine(root, "System"), QDInstrumentBase.QDInstrumentType.UserDefinedDIM));
            container = builder.Build();
            server = new DilatometerOptionController.Remoting.RemoteServerInterface((OptionController)container.Resolve<IOptionController>());
            project = Path.Combine(root, "P");
            server.CreateNewProject(project);
            // The Sample Length of 4.0 is the divisor in dilation = 2 x imbalance / 4, which turns
            // the imbalance slopes 34 and 10 into 17 and 5.
            server.SetSampleCellProperties("", "{\"Effective Timestamp\":0,\"Description\":\"s\",\"Sample Length\":4.0,\"Sample Slot\":\"R\",\"Rotator Angle\":0.0,\"Cell Serial Number ID\":\"C1\",\"Probe Serial Number ID\":\"P1\"}");
            t0 = Math.Ceiling((DateTime.UtcNow - new DateTime(1899, 12, 30)).TotalSeconds) + 1;
            // Two ramps of 110 s, 0.05 K/s from 300 K, each with a region of 100 s: imbalance 34 and
            // 10 ppm/K, so dilation (2 x imbalance / 4 mm) rises by 17 and 5 ppm/K.
            Write("raw/tmp", Records(t0, 34) + Records(t0 + 200, 10), project);
            // The records are written under a temporary name and then moved, so data.sjson only
            // appears once it is complete.
            File.Move(Path.Combine(project, "raw/tmp"), Path.Combine(project, "raw/data.sjson"));
            System.Threading.Thread.Sleep(1500); // the index of the raw data
            // Each region trims 5 s from both ends of its 110 s ramp: R1 spans t0+5 to t0+105 and
            // R2 spans t0+205 to t0+305. SetMeasurementRegionProperties must return the region's
            // name.
            foreach (var r in new[] { "R1", "R2" })
                Assert.Equal(r, server.SetMeasurementRegionProperties("", string.Format(CultureInfo.InvariantCulture,
                    "{{\"Name\":\"{0}\",\"Start Timestamp\":{1},\"End Timestamp\":{2},\"Region Type\":\"vsT\",\"Is User Region\":true}}", r, t0 + (r == "R1" ? 5 : 205), t0 + (r == "R1" ? 105 : 305))));
        }

        public void Dispose()
        {
            container.Dispose();
            Process.Start("rm", "-rf " + root).WaitForExit(); // not following System's links
        }

        void Write(string file, string text, string dir = null)
        {
            // dir defaults to root, and any missing parent directories of the relative path are
            // created first.
            file = Path.Combine(dir ?? root, file);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        /// <summary>Bridge records at 2 Hz and system records at 1 Hz, as DilCapture writes them.</summary>
        static string Records(double start, double k)
        {
            var s = new StringBuilder();
            // 220 bridge records at 0.5 s cover 110 s, and T gains 0.025 K per record (0.05 K/s),
            // so record 219 sits at 305.475 K. fine_imbal = k (T - 300) gives an imbalance slope
            // of k per kelvin.
            for (var i = 0; i < 220; i++)
            {
                double t = start + i * 0.5, T = 300 + 0.025 * i;
                s.AppendLine(string.Format(CultureInfo.InvariantCulture, "{{\"time\":{0},\"cycle_count\":{1},\"tap_imbal\":0,\"coarse_imbal\":0,\"fine_imbal\":{2},\"loop_imbal\":0,\"th_res\":{3}}},", t, 1000 + i, k * (T - 300), 2000 - 2 * T));
                // On even records, five system records follow, each carrying one quantity and
                // stamped 0.1 s later, which gives 1 Hz system data; every record ends in a comma.
                if (i % 2 == 0)
                    foreach (var r in new[] { "\"sys_temp\":" + T.ToString(CultureInfo.InvariantCulture) + ",\"temperature_status\":2", "\"field\":" + 5 * i + ",\"field_status\":1", "\"chamber_pressure\":5", "\"chamber_status\":7", "\"mode\":1" })
                        s.AppendLine(string.Format(CultureInfo.InvariantCulture, "{{\"time\":{0},{1}}},", t + 0.1, r));
            }
            return s.ToString();
        }

        static void WaitFor(Func<bool> done)
        {
            // done is checked before each timeout assert and 500 ms sleep, so a condition that
            // never comes true fails after about 60 s.
            for (var watch = Stopwatch.StartNew(); !done(); System.Threading.Thread.Sleep(500))
                Assert.True(watch.ElapsedMilliseconds < 60000, "timed out");
        }

        /// <summary>Runs a view to its end and returns its .dat as header columns and data rows.</summary>
        Tuple<string[], string[][]> Generate(string view, string props)
        {
            // TrimEnd strips every trailing '}', so props must end with only the outer object's
            // brace; Cal then becomes its last members. A saved view returns its name.
            Assert.Equal(view, server.SetViewProperties("", props.TrimEnd('}') + "," + Cal + "}"));
            // RunView answers "null" when the run starts without error; the view's completion is
            // then detected by the running list emptying.
            Assert.Equal("null", server.RunView(view, "n"));
            WaitFor(() => server.GetRunningViews() == "[]");
            var lines = File.ReadAllLines(Path.Combine(project, view + ".dat"));
            // The line after [Data] holds the headers, so rows start two lines after it; any row
            // with a cell containing PARAMS or = is dropped so only numeric rows remain.
            var data = lines.Skip(Array.IndexOf(lines, "[Data]") + 2).Select(l => l.Split(',')).Where(r => !r.Any(c => c.Contains("PARAMS") || c.Contains("=")));
            return Tuple.Create(lines[Array.IndexOf(lines, "[Data]") + 1].Split(','), data.ToArray());
        }

        static double[] Column(Tuple<string[], string[][]> dat, string name)
        {
            var i = Array.IndexOf(dat.Item1, name);
            Assert.True(i >= 0, name);
            // Cells are parsed with the invariant culture to match the dot decimals of the .dat.
            return dat.Item2.Select(r => double.Parse(r[i], CultureInfo.InvariantCulture)).ToArray();
        }

        [Fact]
        public void ViewsOfEachKindWriteTheirRows()
        {
            var raw = Generate("V", "{\"View Type\":\"Raw Dilation\",\"Offset Mode\":0,\"Offset\":0.0,\"Measure Region IDs\":[\"R1\"],\"Name\":\"V\"}");
            // The slicer keeps 10 s of padding at both ends: 15 s to 95 s at 2 Hz.
            Assert.Equal(161, raw.Item2.Length);
            var temperature = Column(raw, "Sample Temperature (K)");
            // The first row is at t0+15, record i = 30, so T = 300 + 0.025 x 30 = 300.75.
            Assert.Equal(300.75, temperature[0], 6);
            // Each dilation must equal 17 (T - 300), because 2 x 34 / 4 = 17 ppm per kelvin above
            // 300 K.
            Assert.All(Column(raw, "Dilation (ppm)").Zip(temperature, (d, T) => d - 17 * (T - 300)), x => Assert.Equal(0, x, 6));

            var alpha = Generate("TE", "{\"View Type\":\"Thermal Expansion\",\"Slope Average Size\":20.0,\"Dilation Averaging and Output Interval\":10.0,\"Measure Region IDs\":[\"R1\"],\"Name\":\"TE\",\"Reference Table ID\":\"ref1.dat\"}");
            Assert.Equal(7, alpha.Item2.Length);
            // The raw coefficient is the dilation slope of 17; the corrected one adds ref1's 16.5,
            // giving 33.5.
            Assert.All(Column(alpha, "Therm Exp Coeff Raw (ppm/K)"), x => Assert.Equal(17, x, 6));
            Assert.All(Column(alpha, "Therm Exp Coeff (ppm/K)"), x => Assert.Equal(17 + 16.5, x, 6));

            var merged = Generate("M", "{\"View Type\":\"Merged\",\"Merge View IDs\":[{\"Path\":\"V\",\"Prefix\":\"A.\"},{\"Path\":\"TE\",\"Prefix\":\"B.\"}],\"Datfile Paths\":[],\"Name\":\"M\"}");
            // The merge keeps every row of both views, 161 + 7. Prefixes mark their other columns,
            // but Sample Temperature stays a single shared column.
            Assert.Equal(161 + 7, merged.Item2.Length);
            Assert.Contains("B.Therm Exp Coeff (ppm/K)", merged.Item1);
            // Both sides are sorted because the merge's row order is not asserted.
            Assert.Equal(temperature.Concat(Column(alpha, "Sample Temperature (K)")).OrderBy(x => x), Column(merged, "Sample Temperature (K)").OrderBy(x => x));
        }

        [Fact]
        public void BaselineTableIsGeneratedAndReadBack()
        {
            // The output path is returned at once while the table is built in the background, so
            // the wait below needs it both listed and no longer generating.
            var path = server.GenerateBaselineTable("", "{\"Baseline Type\":\"ThermalExpansion\",\"Table Name\":\"B1\",\"Measure Region IDs\":[\"R1\"],\"Slope Average Size\":4.0,\"Dilation Averaging and Output Interval\":2.0,\"Point Count\":5," + Cal + "}");
            Assert.Equal(Path.Combine(project, "baselines", "B1.dat"), path);
            WaitFor(() => server.GetListOfBaselineTables() == "[\"B1.dat\"]" && server.GetGeneratingBaselineTables() == "[]");
            var table = JObject.Parse(server.GetBaselineTable("B1.dat"));
            Assert.Equal(new[] { "Sample Temperature (K)", "Dilation (ppm)", "Therm Exp Coeff (ppm/K)" }, table["Data"]["Header"].ToObject<string[]>());
            var rows = table["Data"]["Data"].ToObject<double[][]>();
            Assert.Equal(5, rows.Length);
            // Point Count 5 yields five rows, each on the 17 ppm/K line, checked to four decimals.
            Assert.All(rows, r => { Assert.Equal(17 * (r[0] - 300), r[1], 4); Assert.Equal(17, r[2], 4); });
            Assert.True(File.Exists(Path.Combine(project, "baselines", "Compares", "B1", "B1_compare.dat")));
        }

        [Fact]
        public void SavedAndImportedBaselineTablesAreReadBack()
        {
            Write("Imp.dat", "[Header]\nINFO,type:ThermalExpansion\nINFO,sampleLength:4\nINFO,tableID:Imp\nINFO,regionIDs:X,Y\n[Data]\nSample Temperature (K),Dilation (ppm),Therm Exp Coeff (ppm/K)\n300,0,1\n310,10,1\n");
            // The import returns "null" on success, and the table becomes readable under its file
            // name.
            Assert.Equal("null", server.ImportBaselineTable(Path.Combine(root, "Imp.dat")));
            var table = JObject.Parse(server.GetBaselineTable("Imp.dat"));
            Assert.Empty(table["Region IDs"]); // an imported table keeps no region ids, and is saved again
            // Saving under an existing file name returns that name; saving with an empty name
            // creates a new file named from Table Name plus .dat and leaves Imp.dat in place.
            Assert.Equal("Imp.dat", server.SetBaselineTable("Imp.dat", table.ToString()));
            table["Table Name"] = "Edited";
            Assert.Equal("Edited.dat", server.SetBaselineTable("", table.ToString()));
            server.CloseProject();
            // Reopening reads the tables back from disk, so both files must still be listed.
            server.OpenProject(project);
            Assert.Equal(new[] { "Edited.dat", "Imp.dat" }, JArray.Parse(server.GetListOfBaselineTables()).ToObject<string[]>().OrderBy(x => x));
            Assert.Equal("Edited", (string)JObject.Parse(server.GetBaselineTable("Edited.dat"))["Table Name"]);
        }

        [Fact]
        public void CellConstantComesFromTwoStandards()
        {
            // Standard 1 (16.5 ppm/K) gives 34 ppm/K of imbalance, standard 2 (4.5 ppm/K) 10 ppm/K:
            // constant = 4 mm x (16.5 - 4.5) / (34 - 10) = 2.
            Assert.Equal("[]", server.CalcCellConstParams("{\"Low Temperature\":301,\"High Temperature\":304,\"Reference Table 1 ID\":\"ref1.dat\",\"Reference Table 2 ID\":\"ref2.dat\",\"Measure Region 1 ID\":\"R1\",\"Measure Region 2 ID\":\"R2\"," +
                Cal.Replace("Cell Calibration Table ID", "Cell Calibration Verion 1").Replace("Probe Calibration Table ID\":\"P1", "Cell Calibration Verion 2\":\"C1") + "}"));
            // The Replace calls above turn Cal into two cell calibration keys that both point at
            // C1/versions/calibration_current.cfg. 301 to 304 K lies inside both regions, which
            // each span 300.25 to 305.25 K. The call returns "[]" and computes in the background,
            // so this polls until the results mention complete.
            WaitFor(() => server.GetCalcCellConstResults().Contains("complete"));
            Assert.Equal(2, (double)JObject.Parse(server.GetCalcCellConstResults())["cell_constant"], 6);
        }

        [Fact]
        public void ReopenedViewTakesTheArchivedCalibrationItWasMadeWith()
        {
            // The view is saved with the current calibration IDs before both calibrations are
            // replaced.
            Assert.Equal("V", server.SetViewProperties("", "{\"View Type\":\"Raw Dilation\",\"Offset Mode\":0,\"Offset\":0.0,\"Measure Region IDs\":[\"R1\"],\"Name\":\"V\"," + Cal + "}"));
            Assert.Equal("null", server.SetCellCalibration(ServerTests.C1(3)));
            Assert.Equal("null", server.SetProbeCalibration("{\"Serial Number\":\"P1\",\"Coax Capacitance\":2.0}"));
            server.CloseProject();
            // The project directory's modification time is moved earlier than the Date values in
            // the constructor's calibration files.
            Directory.SetLastWriteTime(project, new DateTime(2019, 1, 1));
            server.OpenProject(project);
            var view = JObject.Parse(server.GetViewProperties("V"));
            // The reopened view points at archived versions named from that constructor Date value
            // instead of calibration_current.
            Assert.Equal("C1/versions/calibration_20200102-030405.cfg", (string)view["Cell Calibration Table ID"]);
            Assert.Equal("P1/versions/calibration_20200102-030405.cfg", (string)view["Probe Calibration Table ID"]);
        }

        [Fact]
        public void ViewOfMissingReferenceTableIsRefused()
        {
            var props = "{\"View Type\":\"Thermal Expansion\",\"Measure Region IDs\":[\"R1\"],\"Name\":\"TE\",\"Reference Table ID\":\"none.dat\"," + Cal + "}";
            // Validation reports the missing reference table by name; saving returns null, no view
            // gets listed, and running the view by name returns an error text.
            Assert.Contains("The reference table 'none.dat' specified in view record 'TE', does not exist.", server.ValidateViewProperties(props));
            Assert.Null(server.SetViewProperties("", props));
            Assert.Equal("[]", server.GetListOfViews(project));
            Assert.Contains("does not exits", server.RunView("TE", "n"));
        }
    }
}
