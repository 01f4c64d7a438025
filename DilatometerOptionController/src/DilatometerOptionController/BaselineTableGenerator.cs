using System;
using System.Collections.Generic;
using System.Linq;

namespace DilatometerOptionController
{
    using DilatometerOptionController.Records;
    using DilatometerOptionController.Interpolation;
    using BRIRIREX.FileIO.Interfaces;
    using DO = System.Tuple<double, double>;


    /// <summary>
    /// Builds one baseline table from a scan file. Rows that fail to parse or hold NaN are dropped,
    /// and the rest are sorted by the x column. For thermal expansion, coefficient spikes are
    /// removed before fitting. Splines are then sampled at evenly spaced x values, and a per-point
    /// file of raw against fitted values is written.
    /// </summary>
    class BaselineTableGenerator : IBaselineTableGenerator
    {
        private IDOCErrorLogger _logger;
        private static readonly double LOW_TEMP_CUTOFF;

        public BaselineTableGenerator(IDOCErrorLogger logger)
        {
            _logger = logger;
        }

        public Baseline Generate(BaselineGeneratorParams generatorParams, IDatFileReader reader, IDatFileWriter testfileWriter)
        {
            reader.ReadFile();

            int timeIndex = -1;
            int tempIndex = -1;
            int fieldIndex = -1;
            int dilIndex = -1;
            int coeffIndex = -1;
            int commentIndex = -1;
            double lastField = 0.0;
            bool paramScanMode = false;
            Dictionary<string, string> baselineParams = new Dictionary<string, string>();
            string xLabel = "Sample Temperature (K)";
            string yFit = "Field (Oe)";
            string coeffLabel = "Therm Exp Coeff (ppm/K)";
            // For magnetostriction the roles swap: x is the field, and the column read into
            // lastField holds temperature. That is why lastField lands in table.temperature
            // further down.
            if (generatorParams.baselineType == BaselineType.Magnetostriction)
            {
                xLabel = "Field (Oe)";
                yFit = "Sample Temperature (K)";
                coeffLabel = "Magneto Coeff (ppm/Oe)";
            }

            var headerItems = reader.GetDataHeaderItems();

            for (int i = 0; i < headerItems.Count; ++i)
            {
                // Headers must match exactly. A repeated header keeps the index of its last
                // occurrence.
                if (headerItems[i] == xLabel)
                    tempIndex = i;
                else if (headerItems[i] == yFit)
                    fieldIndex = i;
                else if (headerItems[i] == "Dilation (ppm)")
                    dilIndex = i;
                else if (headerItems[i] == coeffLabel)
                    coeffIndex = i;
                else if (headerItems[i] == "Comment")
                    commentIndex = i;
                else if (headerItems[i] == "TimeStamp (sec)")
                    timeIndex = i;
            }
            // All six columns are required, even the ones only copied through to the output.
            if (timeIndex == -1 || tempIndex == -1 || dilIndex == -1 || coeffIndex == -1 || commentIndex == -1 || fieldIndex == -1)
                throw new System.ApplicationException("Missing column header items. Cannot produce table.");

            List<double> timeList = new List<double>();
            List<double> tempList = new List<double>();
            List<DO> dilCoeffList = new List<DO>();
            while (reader.HasData())
            {
                List<string> data = new List<string>(reader.GetNextDataLine().Split(','));
                // Rows between BEGIN:PARAMS and END:PARAMS in the comment column are key=value
                // settings, not data. A line without exactly one '=' is ignored, and a repeated
                // key keeps its last value.
                if (paramScanMode)
                {
                    if (data[commentIndex] == "END:PARAMS")
                        paramScanMode = false;
                    else
                    {
                        List<string> paramLine = new List<string>(data[commentIndex].Split('='));
                        if (paramLine.Count == 2)
                            baselineParams[paramLine[0]] = paramLine[1];
                    }
                    continue;
                }

                if (data[commentIndex] == "BEGIN:PARAMS")
                {
                    paramScanMode = true;
                    continue;
                }
                // Any parse error, including a row too short for an index, skips only that row and
                // logs it.
                try
                {
                    var time = double.Parse(data[timeIndex]);
                    var temp = double.Parse(data[tempIndex]);
                    // An empty cell keeps the previous value. lastField is set before the cutoff
                    // and NaN checks, so rows dropped later still update it.
                    if (data[fieldIndex] != "")
                        lastField = double.Parse(data[fieldIndex]);
                    // skip points below the given temp cutoff, which should not affect the fit
                    if (generatorParams.baselineType == BaselineType.ThermalExpansion && temp < LOW_TEMP_CUTOFF)
                        continue;
                    var dil = double.Parse(data[dilIndex]);
                    var coeffValue = double.Parse(data[coeffIndex]);
                    // Do not add points with invalid data
                    if (double.IsNaN(time) || double.IsNaN(temp) || double.IsNaN(dil) || double.IsNaN(coeffValue) ||
                         double.IsInfinity(coeffValue))
                        continue;
                    timeList.Add(time);
                    tempList.Add(temp);
                    dilCoeffList.Add(new DO(dil, coeffValue));
                }
                catch (Exception)
                {
                    _logger.Log("Unable to read data point while loading datfile for baseline table generation.");

                    continue;
                }
            } // while has data

            var X = tempList.ToArray();
            var Y = dilCoeffList.ToArray();
            // Sorts by x and carries each (dilation, coefficient) pair and timestamp along, so the
            // splines get ascending x. Equal x values have no guaranteed order.
            var order = Enumerable.Range(0, X.Length).ToArray();
            Array.Sort(X, order);
            Y = order.Select(j => dilCoeffList[j]).ToArray();
            var T = order.Select(j => timeList[j]).ToArray();
            int N = X.Length;
            var Yfit = new double[N];
            var coeff = new double[N];
            for (int i = 0; i < N; ++i)
            {
                Yfit[i] = Y[i].Item1;
                coeff[i] = Y[i].Item2;
            }

            // Bad points at the start and end of the measurement region exist for Therm. Exp.
            // They can most effectively be removed by observing large jumps in the derivative of the fitted dilation.
            // The fitted and raw dilation data show synchronized jumps (also the "Cell Imbalance" shows jumps but not in sync with Fitted Dilation and Raw Dilation)
            // Therm. Exp: Artifacts are typically 3 points wide
            //  On Up-Scans
            //    Downward-facing dilation overshoot spike typically at end of scan (-50ppm)
            //    Upward-facing dilation overshoot spike typically at start of scan (50ppm)
            //  On Down-Scans
            //    Upward-facing dilation overshoot spike typically at end of scan
            //    Downward-facing dilation overshoot spike typically at start of scan           
            // (Such overshoot spikes are not artefacts from the Measurement Protocol; the cell is jerky during Up-Down-Turnarounds)
            // --- A Maxwell Wien Bridge can respond with large jumps when a capacitance is just connected. avoid such artefacts

            double[] diljump = new double[N];
            List<int> BadPointIdx = new List<int>();
            if (generatorParams.baselineType == BaselineType.ThermalExpansion)
            {
                // A spike scores high because the steps on both sides are large: coeff 1,1,5,1
                // gives a score of 16 at index 2 and 0 at index 1. The end points use the square
                // of their single step, so fewer than two points throws here.
                diljump[0] = Math.Abs((coeff[1] - coeff[0]) * (coeff[1] - coeff[0]));
                for (int i = 1; i < N - 1; ++i)
                    diljump[i] = Math.Abs((coeff[i] - coeff[i - 1]) * (coeff[i + 1] - coeff[i]));
                diljump[N - 1] = Math.Abs((coeff[N - 1] - coeff[N - 2]) * (coeff[N - 1] - coeff[N - 2]));
                var avgjump = diljump.Average();
                var vec = diljump.Sum(d => Math.Pow(d - avgjump, 2));
                // Sample standard deviation, taken with N-1. Scores above three times this value
                // are flagged.
                var sigmajump = Math.Sqrt(vec / (N - 1));
                for (int i = 0; i < N; ++i)
                {
                    if (diljump[i] > 3 * sigmajump)
                        BadPointIdx.Add(i);
                }
                // More than 7 flags drops all of them, and every point is kept.
                if (BadPointIdx.Count() > 7)    // we clearly removed valid data
                    BadPointIdx.Clear();        // then we screwed up the fit
            }

            // The cleaned arrays feed only the coefficient spline.
            int newsize = N - BadPointIdx.Count();
            double[] cleanedCoeff = new double[newsize];
            double[] cleanedTemps = new double[newsize];
            int k = 0;     // use as step counter into cleaned array
            for (int i = 0; i < N; ++i)
            {
                if (BadPointIdx.Contains(i))
                    continue;
                cleanedTemps[k] = X[i];
                cleanedCoeff[k] = coeff[i];
                k++;
            }

            // We can now build the splines and use the raw data (with artefacts) to generate the fitted data
            BSpline spline = new BSpline(X, Yfit, 20);
            BSpline cleanedSpline = new BSpline(cleanedTemps, cleanedCoeff, 20);


            Baseline table = new Baseline()
            {
                tableID = generatorParams.tableName,
                type = generatorParams.baselineType,
                standardReferenceID = generatorParams.referenceDataID,
                sampleLength = generatorParams.SampleLength,
                measureRegionIds = generatorParams.measureRegionIds,
            };
            if (generatorParams.baselineType == BaselineType.ThermalExpansion)
                table.field = lastField;
            else
                table.temperature = lastField;
            // A malformed angle throws out of Generate, because this parse is outside the per-row
            // try.
            if (baselineParams.ContainsKey("rotator_angle"))
                table.angle = Double.Parse(baselineParams["rotator_angle"]);

            table.table.header = new List<string>{xLabel, "Dilation (ppm)", coeffLabel };
            var pointCount = generatorParams.PointCount;
            // With no valid points this throws.
            var start = X[0];
            var end = X[X.Length - 1];
            // PointCount must be at least 2, for example 10 K to 300 K with 30 points gives a 10 K
            // step. With 1 the step is a division by zero, giving infinity or NaN.
            var step =(end - start) / (pointCount - 1);

            for (int i = 0; i < pointCount; ++i)
            {
                var x = start + step * i;
                var y = spline[x];
                var coef = cleanedSpline[x];
                table.table.data.Add(new List<string>{
                    x.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    y.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    coef.ToString(System.Globalization.CultureInfo.InvariantCulture) 
                });
            }

            // One row per kept data point, including points excluded from the coefficient fit.
            Datfile testDat = new Datfile();
            testDat.table.header = new List<string> {"TimeStamp (sec)", xLabel, "Raw Dilation (ppm)", "Raw " + coeffLabel, "Fitted Dilation (ppm)", "Fitted " + coeffLabel};
            for (int i = 0; i < timeList.Count(); i++)
            {
                var time = T[i];
                var temp = X[i];
                var rdil = Yfit[i];
                var coeffraw = coeff[i];
                var y = spline[temp];
                var coef = cleanedSpline[temp];
                testDat.table.data.Add(new List<string> {
                    time.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    temp.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    rdil.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    coeffraw.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    y.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    coef.ToString(System.Globalization.CultureInfo.InvariantCulture)
                });

            }

            testDat.Serialize(testfileWriter);
           
            spline.Dispose();
            cleanedSpline.Dispose();
            return table;

        }
    }
}
