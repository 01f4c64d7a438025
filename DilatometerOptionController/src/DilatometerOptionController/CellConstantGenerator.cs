/*
 * Computes a cell constant from two cell imbalance scans once both have finished. Generate starts
 * a long-running task that polls the two toolchains every 500 ms. When both report completion, the
 * task stops them, reads each output file into a spline of imbalance against temperature, and
 * integrates two reference tables between the low and high temperatures. It then combines these
 * into the constant, deletes both output folders and sets the completion flag. Callers poll
 * IsRunning, IsComplete and GetConstant, and must call Generate first, because task is only
 * assigned there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DilatometerOptionController
{
    using Interpolation;
    using FileIO;
    using MELSADEX;
    using MathNet.Numerics;
    using Toolchains;

    class CellConstantGenerator : ICellConstantGenerator
    {
        private readonly CellConstGenParams generatorParams;
        private readonly string referencePath;
        private readonly double sampleLength;
        private readonly IToolchain scanToolchain1;
        private readonly IToolchain scanToolchain2;

        /// <summary>
        /// The background task writes this just before it sets isComplete; reads made before then
        /// return 0.
        /// </summary>
        private double cellConstant;
        private CancellationToken ct;
        private bool isComplete;
        private Task task;
        private CancellationTokenSource tokenSource;

        public CellConstantGenerator(Tuple<IToolchain, IToolchain> _scanToolchains, CellConstGenParams _generatorParams, string refPath, double _sampleLength)
        {
            scanToolchain1 = _scanToolchains.Item1;
            scanToolchain2 = _scanToolchains.Item2;
            generatorParams = _generatorParams;
            referencePath = refPath;
            sampleLength = _sampleLength;
        }

        /// <summary>
        /// Optional: every log call checks it for null first, so failures go unlogged when it is
        /// unset.
        /// </summary>
        public IDOCErrorLogger logger { set; get; }

        public void Generate()
        {
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            task = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
            task.Start();
        }

        /// <summary>
        /// Returns false once the task has ended, including after a failure, so IsComplete is
        /// needed to tell success from failure.
        /// </summary>
        public bool IsRunning()
        {
            return !task.IsCanceled && !task.IsCompleted;
        }

        public bool IsComplete()
        {
            return isComplete;
        }

        public double GetConstant()
        {
            return cellConstant;
        }

        /// <summary>
        /// Any exception, whether from parsing, integration or folder deletion, ends the task with
        /// a log line and leaves isComplete false.
        /// </summary>
        private void Service()
        {
            ct.ThrowIfCancellationRequested();

            try
            {
                while (true)
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    if (scanToolchain1.IsProcessingComplete && scanToolchain2.IsProcessingComplete)
                    {
                        // Abort is called only after both toolchains report completion. The output
                        // folders are deleted only after the constant is computed, because
                        // CalculateCellConst reads the files inside them.
                        scanToolchain1.Abort();
                        scanToolchain2.Abort();
                        cellConstant = CalculateCellConst();
                        Directory.Delete( Directory.GetParent(scanToolchain1.OutputPath).ToString(), true);
                        Directory.Delete( Directory.GetParent(scanToolchain2.OutputPath).ToString(), true);
                        isComplete = true;
                        break;
                    }

                    Thread.Sleep(500);
                }
            }
            catch (Exception e)
            {
                if( logger != null)
                    logger.Log("Cell constant generation failed with error: " + e.Message);
            }
        }

        /// <summary>
        /// Each reference offset is the integral from 273.15 K to lowT minus the integral from
        /// 273.15 K to highT, which equals the integral from highT to lowT. Each cell's R is its
        /// imbalance spline at lowT minus its value at highT. The constant is sampleLength times
        /// the offset difference over the R difference, e.g. 2.0 * 0.5 / 0.25 = 4.0; equal R values
        /// make the denominator zero and the double result infinite or NaN.
        /// </summary>
        private double CalculateCellConst()
        {
            DatFileReader datFileReader = new DatFileReader(new FileReader(scanToolchain1.OutputPath, long.MaxValue));
            var msplinecoeff = GetSpline(datFileReader); // Temp [K], Resdiual CellImbalance [ppm]

            DatFileReader datFileReader2 = new DatFileReader(new FileReader(scanToolchain2.OutputPath, long.MaxValue));
            var cell2splinecoeff = GetSpline(datFileReader2);

            using (var cell1OffsetArray = new TableInterpolation(Path.Combine(referencePath, generatorParams.referenceData1ID)))
            {
                using (var cell2OffsetArray = new TableInterpolation(Path.Combine(referencePath, generatorParams.referenceData2ID)))
                {

                    if (msplinecoeff == null || cell2splinecoeff == null || cell1OffsetArray == null || cell2OffsetArray == null)
                    {
                        throw new System.ApplicationException("Cannot perform cell constant calculation, missing data.");
                    }

                    double lowT = generatorParams.lowTemperature;
                    double highT = generatorParams.highTemperature;

                    var cell1Offset = Integrate.OnClosedInterval(cell1OffsetArray._YofX, 273.15, lowT) - Integrate.OnClosedInterval(cell1OffsetArray._YofX, 273.15, highT);
                    var cell2Offset = Integrate.OnClosedInterval(cell2OffsetArray._YofX, 273.15, lowT) - Integrate.OnClosedInterval(cell2OffsetArray._YofX, 273.15, highT);

                    var cell1R = msplinecoeff[lowT] - msplinecoeff[highT];
                    var cell2R = cell2splinecoeff[lowT] - cell2splinecoeff[highT];

                    var cellConst = sampleLength * (cell2Offset - cell1Offset) / (cell2R - cell1R);

                    return cellConst;
                }
            }
        }

        /// <summary>
        /// Reads one scan file into a spline of cell imbalance against sample temperature, and
        /// throws if either column header is missing. Lines that fail to parse are logged and
        /// skipped, and NaN pairs are dropped. Temperatures are sorted with their imbalances
        /// carried along, so the spline receives ascending x.
        /// </summary>
        private BSpline GetSpline(DatFileReader reader)
        {
            reader.ReadFile();
            var tempIndex = -1;
            var imbalanceIndex = -1;
            var headerItems = reader.GetDataHeaderItems();

            for (var i = 0; i < headerItems.Count; ++i)
            {
                if (headerItems[i] == "Sample Temperature (K)")
                    tempIndex = i;
                if (headerItems[i] == "Cell Imbalance (ppm)")
                    imbalanceIndex = i;
            }

            if (tempIndex == -1 || imbalanceIndex == -1)
                throw new ApplicationException("Missing column header items. Cannot produce table.");

            var tempList = new List<double>();
            var imbalanceList = new List<double>();

            while (reader.HasData())
            {
                var data = new List<string>(reader.GetNextDataLine().Split(','));

                try
                {
                    var temp = double.Parse(data[tempIndex]);
                    var imbalance = double.Parse(data[imbalanceIndex]);

                    if (!double.IsNaN(temp) && !double.IsNaN(imbalance))
                    {
                        tempList.Add(temp);
                        imbalanceList.Add(imbalance);
                    }
                }
                catch (Exception)
                {
                    if (logger != null)
                    {
                        logger.Log("Cell Constant Generator: dataline skipped, unable to parse data item.");
                    }

                    continue;
                }
            }

            var temps = tempList.ToArray();
            var imb = imbalanceList.ToArray();
            Array.Sort(temps, imb);
            return new BSpline(temps, imb, 20);
        }
    }
}
