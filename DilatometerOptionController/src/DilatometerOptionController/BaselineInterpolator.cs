/*
 * Resamples an existing baseline table onto evenly spaced values of one index column. The
 * constructor fails fast if the source table is missing. StartGeneration reads the table and picks
 * the index column. It checks that every row is complete and that the index never decreases,
 * records the index range, and only then starts Service as a background task. Service runs
 * CreateTable, which builds one interpolator per other column and writes one row per step across
 * the recorded range. Validation problems come back from StartGeneration as a DOCError, while
 * failures in the background task are only logged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using DilatometerOptionController.Records;
using DilatometerOptionController.Toolchains;
using FileIO;
using MELSADEX;
using System.IO;
using MathNet.Numerics.LinearAlgebra;
using BRIRIREX.FileIO.Interfaces;

namespace DilatometerOptionController
{
    class BaselineInterpolator : IBaselineInterpolator
    {
        private readonly string baselinePath;
        private readonly Func<string, IDatFileWriter> datfileWriterFactory;
        private readonly BaselineInterpolationParams interpolationParams;
        private readonly IDOCErrorLogger logger;
        protected CancellationToken ct;
        private List<string> header;
        /// <summary>
        /// lowVal and highVal start at opposite extremes so the first parsed index value replaces
        /// both.
        /// </summary>
        private double highVal = double.MinValue;
        /// <summary>
        /// Position of the index column within header, set by GetInterpolationColumn; it stays -1
        /// until a column is found.
        /// </summary>
        private int interpolationColumn = -1;
        private double lowVal = double.MaxValue;
        protected Task task;
        protected CancellationTokenSource tokenSource;

        public BaselineInterpolator(BaselineInterpolationParams _interpolationParams, string _baselinePath, Func<string, IDatFileWriter> _datfileWriterFactory, IDOCErrorLogger logger)
        {
            this.baselinePath = _baselinePath;
            this.interpolationParams = _interpolationParams;
            this.datfileWriterFactory = _datfileWriterFactory;
            this.logger = logger;
            string p = Path.Combine(baselinePath, interpolationParams.tableName);
            if (!File.Exists(p))
            {
                throw new FileNotFoundException("Interpolation table for Baseline generation '" + p + "', does not exits.");
            }
        }

        public DOCError StartGeneration()
        {
            DatFileReader tableReader = new DatFileReader(new FileReader(Path.Combine(baselinePath, interpolationParams.tableName), long.MaxValue));
            tableReader.ReadFile();
            header = tableReader.GetDataHeaderItems();
            bool result;
            // A configured column name is used alone. Only when it is null or empty are "Sample
            // Temperature (K)" and then "Field (Oe)" tried in turn.
            if (!string.IsNullOrEmpty(interpolationParams.interpolationColumnName))
            {
                result = GetInterpolationColumn(interpolationParams.interpolationColumnName);
            }
            else if ((result = GetInterpolationColumn("Sample Temperature (K)")) == false)
            {
                result = GetInterpolationColumn("Field (Oe)");
            }
            DOCError error = null;
            if (result)
            {
                double lastValue = double.NaN;
                while (tableReader.HasData())
                {
                    List<string> values = new List<string>(tableReader.GetNextDataLine().Split(new char[] { ',' }));
                        // don't need tokenized dataline, they are useless at this stage.
                    if (values.Count < header.Count)
                    {
                        error = new DOCError("Missing data in table.", DOCError.ErrorSeverity.Fatal);
                        break;
                    }
                    double indexValue;
                    // Rows whose index does not parse are skipped and count toward neither the
                    // range nor the order check. Equal consecutive values pass; only a strict
                    // decrease stops the scan.
                    if (double.TryParse(values[interpolationColumn], out indexValue))
                    {
                        // interpolation range is no length if there is a monotic descending run in the index.
                        if (!double.IsNaN(lastValue) && indexValue < lastValue)
                        {
                            error = new DOCError("table index column must be monotic and increasing.", DOCError.ErrorSeverity.Fatal);
                            break;
                        }
                        if (indexValue < lowVal)
                        {
                            lowVal = indexValue;
                        }
                        if (indexValue > highVal)
                        {
                            highVal = indexValue;
                        }
                        lastValue = indexValue;
                    }
                }
                // The task starts only when the scan found no error; otherwise nothing runs and
                // the caller gets the error. Null is returned on success.
                if (error == null)
                {
                    this.tokenSource = new CancellationTokenSource();
                    this.ct = this.tokenSource.Token;
                    this.task = new Task(Service, this.tokenSource.Token, TaskCreationOptions.LongRunning);
                    this.task.Start();
                }
            }
            else
            {
                error = new DOCError("File header does include appropriate entry for interpolation.", DOCError.ErrorSeverity.Fatal);
            }
            return error;
        }

    private bool GetInterpolationColumn(string columnName)
        {
            bool flag = false;
            if (this.header.Contains(columnName))
            {
                this.interpolationColumn = this.header.IndexOf(columnName);
                flag = true;
            }
            return flag;
        }

        private void Service()
        {
            this.ct.ThrowIfCancellationRequested();
            try
            {
                this.CreateTable();
            }
            catch (Exception exception)
            {
                this.logger.Log("Failed on baseline table interpolation with error: " + exception.Message, "Service");
            }
        }

        private void CreateTable()
        {
            List<TableInterpolation> _interpolationTables = new List<TableInterpolation>();
            // Builds one interpolator per column other than the index, in header order, each
            // mapping the index column to that column.
            for (int i = 0; i < this.header.Count; i++)
            {
                if (i != this.interpolationColumn)
                    _interpolationTables.Add(new TableInterpolation(Path.Combine(baselinePath, interpolationParams.tableName), interpolationColumn, i));
            }
            var table = datfileWriterFactory(interpolationParams.outputPath);
            table.DataHeader = String.Join(",", header.ToArray());
            // Example: lowVal 300, highVal 310.05 and increment 0.1 give ceil(100.5) = 101 rows,
            // indexed 300.0 through 310.0. Equal low and high values give zero rows, so only the
            // header is written.
            int rows = (int)Math.Ceiling((highVal - lowVal) / interpolationParams.interpolationIncrement);
            double[] values = new double[header.Count];
            for (int i = 0; i < rows; i++)
            {
                var ind = lowVal + i * interpolationParams.interpolationIncrement;
                // j walks the interpolator list in step with k and skips the index column, so each
                // interpolator stays paired with the column it was built for.
                int j = 0;
                for (int k = 0; k < header.Count; k++)
                {
                    if (k == interpolationColumn)
                    {
                        values[k] = ind;
                    }
                    else
                    {
                        values[k] = _interpolationTables[j]._YofX(ind);
                        j++;
                    }
                }
                // Invariant culture keeps the decimal separator a dot, so it cannot clash with the
                // comma delimiter. The values array can be reused because each row is joined into
                // a string at once.
                table.RecordDataLine(string.Join(",", Array.ConvertAll(values, v => v.ToString(CultureInfo.InvariantCulture))));
            }

            // Interpolators are disposed once every row has been recorded; WriteData then writes
            // the rows out.
            foreach (var t in _interpolationTables)
                t.Dispose();

            table.WriteData();
        }
    }
}
