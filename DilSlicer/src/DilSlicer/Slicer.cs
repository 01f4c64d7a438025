/*
 * Turns a stream of JSON data lines into rows of a delimited output file, with a header row and
 * per-scan headers. Each line is kept only if its "time" falls inside a configured scan, and its
 * fields go into per-quantity interpolation tables keyed by time. A line carrying "tap_imbal" also
 * queues its time as a candidate output time. The oldest queued time becomes a row only once the
 * tap buffer has enough samples and time pad on both sides, and the tap, coarse and cycle-count
 * checks pass. Buffered rows are written together with pending scan headers in time order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRIRIREX.Logger.Interfaces;

namespace DilSlicer
{
    internal class Slicer
    {
        private readonly IConfiguration _configuration;
        private readonly IInputFileReader _inputFileReader;
        private readonly IOutputFileWriter _outputFileWriter;
        /// <summary>
        /// Rows built but not yet written; WriteDataToFile empties it after each write so no row is
        /// written twice.
        /// </summary>
        private readonly List<OutputDataRow> _outputDataRowList;
        // Scan headers wait here until the rows before them are written, so they stay in time order.
        private readonly List<Tuple<double, Dictionary<string, string>>> _pendingScanHeaders = new List<Tuple<double, Dictionary<string, string>>>();
        private readonly IInfoLogger _errorLogger;

        /// <summary>
        /// Time-keyed buffers, one per measured quantity; CreateOutputRowIfReady reuses a single
        /// tap_imbal index across several of them, so they must gain samples from the same lines in
        /// step.
        /// </summary>
        private IInterpTable cycle_count;
        private IInterpTable tap_imbal;
        private IInterpTable coarse_imbal;
        private IInterpTable fine_imbal;
        private IInterpTable loop_imbal;
        private IInterpTable cell_imbal;
        private IInterpTable mode;
        private IInterpTable th_res;
        private IInterpTable sys_temp;
        private IInterpTable temperature_status;
        private IInterpTable chamber_status;
        private IInterpTable chamber_pressure;
        private IInterpTable field_status;
        private IInterpTable field;
        /// <summary>
        /// Candidate output times, one per dilatometry line, with the time stored as both X and Y;
        /// its first entry is the next time to decide on.
        /// </summary>
        private IInterpTable timequeue;

        /// <summary>
        /// Half-width of the window around an output time that the tap buffer must span, in the
        /// same units as the "time" field; the config value "time_pad" can replace it.
        /// </summary>
        private readonly double _timePad = 10.0;

        public Slicer(IInputFileReader inputFileReader, IOutputFileWriter outputFileWriter,
            IConfiguration configuration, IInfoLogger errorLogger)
        {
            _errorLogger = errorLogger;
            _inputFileReader = inputFileReader;
            _configuration = configuration;
            _outputFileWriter = outputFileWriter;

            _outputDataRowList = new List<OutputDataRow>();

            // Counts, codes and imbalances use "nearest", while sys_temp, chamber_pressure and
            // field use "linear".
            cycle_count = new InterpTable(method: "nearest");
            tap_imbal = new InterpTable(method: "nearest");
            coarse_imbal = new InterpTable(method: "nearest");
            fine_imbal = new InterpTable(method: "nearest");
            loop_imbal = new InterpTable(method: "nearest");
            cell_imbal = new InterpTable(method: "nearest");
            mode = new InterpTable(method: "nearest");
            th_res = new InterpTable(method: "nearest");
            sys_temp = new InterpTable(method: "linear");
            temperature_status = new InterpTable(method: "nearest");
            chamber_status = new InterpTable(method: "nearest");
            chamber_pressure = new InterpTable(method: "linear");
            field_status = new InterpTable(method: "nearest");
            field = new InterpTable(method: "linear");
            timequeue = new InterpTable(method: "nearest");

            try
            {
                // A "time_pad" that fails to convert is logged and rethrown as
                // InvalidCastException, so no Slicer is built with a half-read config.
                if (_configuration.RunConfigList.ContainsKey("time_pad"))
                {
                    _timePad = Convert.ToDouble(_configuration.RunConfigList["time_pad"]);
                }
            }
            catch (Exception ex)
            {
                var errorMessage = "Error converting time_pad value to double [" +
                                   _configuration.RunConfigList["time_pad"] + "]: " + ex.Message;
                errorLogger.LogData(errorMessage);
                throw new InvalidCastException(errorMessage);
            }

            // The header is written here, so it is in the file before any data or scan header.
            _outputFileWriter.WriteFileHeader(_configuration.ViewName, PopulateDataColumnNamesList());
        }

        private List<string> PopulateDataColumnNamesList()
        {
            var dataColumns = new List<string>();

            dataColumns.Clear();
            dataColumns.Add("TimeStamp (sec)");
            dataColumns.Add("Comment");
            dataColumns.Add("System Temperature (K)");
            dataColumns.Add("Field (Oe)");
            dataColumns.Add("Chamber Pres (torr)");
            dataColumns.Add("Temperature Status (code)");
            dataColumns.Add("Field Status (code)");
            dataColumns.Add("Chamber Status (code)");
            dataColumns.Add("Bridge Cycle (count)");
            dataColumns.Add("Therm Resistance (ohms)");
            dataColumns.Add("Therm Resistance Rate (ohms/sec)");
            dataColumns.Add("Field Rate (Oe/sec)");
            dataColumns.Add("Cell Imbalance (ppm)");
            dataColumns.Add("Cell Imbalance Rate (ppm/sec)");
            dataColumns.Add("Tap Imbalance (ppm)");
            dataColumns.Add("Coarse DAC Imbalance (ppm)");
            dataColumns.Add("Fine DAC Imbalance (ppm)");
            dataColumns.Add("Loop Imbalance (ppm)");

            return dataColumns;
        }

        /// <summary>
        /// Reads the input, then consumes lines until none remain or one second has passed. It
        /// returns true while unread lines remain, so the rest waits for a later call.
        /// </summary>
        public bool ProcessNewData()
        {
            try
            {
                var startTime = DateTime.UtcNow;

                _inputFileReader.ReadFile();

                // The one-second budget bounds each call; lines left over stay in the reader.
                while (_inputFileReader.HasData() && (DateTime.UtcNow - startTime).TotalMilliseconds < 1000)
                {
                    var dataLine = _inputFileReader.GetNextDataLine();
                    ProcessLineOfData(dataLine);
                }

                // Rows built in this call are written even when the time budget cut the loop
                // short.
                OutputDataLinesToFile();
            }
            catch (Exception exception)
            {
                // Errors in a single line are caught in ProcessLineOfData, so this catches
                // failures from reading or writing; they are logged and not rethrown.
                _errorLogger.LogData("Exception processing new data buffer: " + exception.Message);
                Console.WriteLine(@"Exception: " + exception.Message);
            }

            return _inputFileReader.HasData();
        }

        private void OutputDataLinesToFile()
        {
            if (_outputDataRowList.Any())
            {
                WriteDataToFile();
            }
        }

        private void WriteDataToFile()
        {
            var stringBuilder = new StringBuilder();

            // Before each row, any scan header stamped at or before that row's time is written, so
            // headers land between the right rows.
            foreach (var row in _outputDataRowList)
            {
                WritePendingScanHeaders(row.Time, stringBuilder);
                stringBuilder.AppendLine(row.OutputRowToString());
            }

            // Writes whatever rows came after the last header written above.
            _outputFileWriter.WriteOutputDataToFile(stringBuilder.ToString());

            Console.WriteLine(@"Wrote " +  _outputDataRowList.Count + @" data line(s) to file");

            _outputDataRowList.Clear();
        }

        /// <summary>
        /// Writes queued scan headers in list order while their time is at most upToTime, stopping
        /// at the first later one. For example, with headers at 100 and 200 and a row at 150, only
        /// the 100 header goes out before it.
        /// </summary>
        private void WritePendingScanHeaders(double upToTime, StringBuilder rowsBefore)
        {
            while (_pendingScanHeaders.Count > 0 && _pendingScanHeaders[0].Item1 <= upToTime)
            {
                // Rows gathered so far must reach the file before the header, then the builder is
                // cleared so they are not written again.
                _outputFileWriter.WriteOutputDataToFile(rowsBefore.ToString());
                rowsBefore.Clear();
                _outputFileWriter.WriteScanHeader(_pendingScanHeaders[0].Item2, _pendingScanHeaders[0].Item1);
                _pendingScanHeaders.RemoveAt(0);
            }
        }

        /// <summary>
        /// Any failure in one line is logged and only that line is skipped; the next line is still
        /// processed.
        /// </summary>
        private void ProcessLineOfData(string dataLine)
        {
            try
            {
                var dataDictionary = ParseJsonDataLineToDict(dataLine);

                // The dynamic value is converted to double here, so a non-numeric time throws and
                // the line is logged and skipped.
                double timeStamp = GetTimeStamp(dataDictionary);
                var isDataInScanRange = CheckTimeAgainstScanParams(timeStamp);

                if (!isDataInScanRange)
                {
                    //Skips reading the rest of the line if it is not in range
                    return;
                }

                // Lines outside every scan never reach the tables, so they play no part in
                // interpolation or output.
                ParseDictionaryDataIntoTables(dataDictionary);

                CreateOutputRowIfReady();
            }
            catch (Exception ex)
            {
                _errorLogger.LogData(@"Error processing line: " + dataLine + @". Exception: " + ex.Message);
                Console.WriteLine(@"Error processing line: " + dataLine + @". Exception: " + ex.Message);
            }
        }

        private Dictionary<string, dynamic> ParseJsonDataLineToDict(string dataStr)
        {
            try
            {
                var dataDictionary = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(dataStr);
                return dataDictionary;
            }
            catch (Exception ex)
            {
                // The line text goes into the message so the caller's log shows which input
                // failed.
                throw new ArgumentException("Cannot parse JSON line: '" + dataStr + "'. Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// A missing "time" key throws InvalidDataException. This is called twice per kept line,
        /// once for the range check and once before the tables are filled.
        /// </summary>
        private static dynamic GetTimeStamp(Dictionary<string, dynamic> dataDictionary)
        {
            if (!dataDictionary.TryGetValue("time", out var timeStamp))
            {
                throw new InvalidDataException("Invalid Json data line: time field has no value");
            }

            return timeStamp;
        }

        /// <summary>
        /// Bounds are inclusive at both ends. The loop does not stop at the first match, so a time
        /// inside overlapping scans queues the header of each matching scan not yet handled.
        /// </summary>
        private bool CheckTimeAgainstScanParams(double timeStamp)
        {
            var isDataInScanRange = false;

            foreach (var scan in _configuration.ScanList)
            {
                if (timeStamp >= scan.ScanStart && timeStamp <= scan.ScanEnd)
                {
                    isDataInScanRange = true;

                    // Each scan's header is written once, stamped with the time of its first
                    // in-range line, ahead of the first row at or after that time.
                    if (scan.HeaderHasBeenOutput == false)
                    {
                        //Write the scan header once
                        _pendingScanHeaders.Add(Tuple.Create(timeStamp, scan.ScanHeader));

                        // Marked when queued, not when written, so later lines of the same scan
                        // never queue its header again.
                        scan.HeaderHasBeenOutput = true;
                    }
                }
            }

            return isDataInScanRange;
        }

        private void ParseDictionaryDataIntoTables(Dictionary<string, dynamic> dataDictionary)
        {
            double timeStamp = GetTimeStamp(dataDictionary);
            // Removed so the loops below do not log "time" as an unhandled field.
            dataDictionary.Remove("time");

            // The presence of "tap_imbal" alone marks a line as dilatometry; any other kept line
            // is treated as system data.
            if (dataDictionary.ContainsKey("tap_imbal"))
            {
                HandleDilatometryData(timeStamp, dataDictionary);
            }
            else
            {
                HandleSystemData(timeStamp, dataDictionary);
            }
        }

        /// <summary>
        /// Stores each known field, sums tap, coarse and fine imbalance into a cell imbalance, and
        /// queues the line's time for output. For example, tap 1000, coarse 20 and fine 3 give
        /// 1023, and loop_imbal is not included.
        /// </summary>
        private void HandleDilatometryData(double timeStamp, Dictionary<string, dynamic> dataDictionary)
        {
            double cellImbal = 0;

            foreach (var kvp in dataDictionary)
            {
                switch (kvp.Key)
                {
                    case "tap_imbal":
                        tap_imbal.Add(timeStamp, kvp.Value);
                        cellImbal += (double) kvp.Value;
                        break;
                    
                    case "cycle_count":
                        cycle_count.Add(timeStamp, kvp.Value);
                        break;
                    
                    case "coarse_imbal":
                        coarse_imbal.Add(timeStamp, kvp.Value);
                        cellImbal += (double) kvp.Value;
                        break;
                    
                    case "fine_imbal":
                        fine_imbal.Add(timeStamp, kvp.Value);
                        cellImbal += (double) kvp.Value;
                        break;
                    
                    case "loop_imbal":
                        loop_imbal.Add(timeStamp, kvp.Value);
                        break;
                    
                    case "th_res":
                        th_res.Add(timeStamp, kvp.Value);
                        break;
                    
                    default:
                        // An unknown field is logged and the rest of the line is still stored.
                        _errorLogger.LogData(@"Unhandled Dilatometry data JSON token type: " + kvp.Key + @" : " + kvp.Value.ToString() + @".");
                        break;
                }
            }

            // Stored for every dilatometry line, with absent parts counting as 0, so cell_imbal
            // stays in step with timequeue.
            cell_imbal.Add(timeStamp, cellImbal);
            timequeue.Add(timeStamp, timeStamp);
        }

        private void HandleSystemData(double timeStamp, Dictionary<string, dynamic> dataDictionary)
        {
            foreach (var kvp in dataDictionary)
            {
                switch (kvp.Key)
                {
                    case "sys_temp":
                        sys_temp.Add(timeStamp, kvp.Value);
                        break;
                    
                    case "temperature_status":
                        temperature_status.Add(timeStamp, kvp.Value);
                        break;
                    
                    case "chamber_status":
                        chamber_status.Add(timeStamp, kvp.Value);
                        break;
                    
                    case "chamber_pressure":
                        chamber_pressure.Add(timeStamp, kvp.Value);
                        break;
                    
                    case "field_status":
                        field_status.Add(timeStamp, kvp.Value);
                        break;
                    
                    case "field":
                        field.Add(timeStamp, kvp.Value);
                        break;
                    
                    case "mode":
                        mode.Add(timeStamp, kvp.Value);
                        break;
                    
                    default:
                        _errorLogger.LogData(@"Unhandled System data JSON token type: " + kvp.Key + @" : " + kvp.Value.ToString() + @".");
                        break;
                }
            }
        }

        /// <summary>
        /// Called once per kept line and decides at most one queued time per call, the oldest one.
        /// </summary>
        private void CreateOutputRowIfReady()
        {
            if (timequeue.Count <= 0)
            {
                return;
            }

            var outTime = (double) timequeue.X(0);

            // cannot output if input data is out of range.
            if (!tap_imbal.XinRange(outTime))
            {
                return;
            }

            // Trims old samples before indexing, so the index below refers to the trimmed buffer.
            PruneBuffers(outTime);

            // The queued time came from a line that also added a tap_imbal sample at that time,
            // and pruning only removes earlier times, so the sample is still here.
            var i = tap_imbal.IndexOf(outTime);

            // Need: two previous and one after sample for each set of buffers (the tap check reads i-2)
            var dataPrevious = i > 1 && tap_imbal.XMin <= (outTime - _timePad);
            // For example, with a pad of 10 and outTime 105, the buffer must start at or before 95
            // and reach 115 or later.
            var dataFollowing = i < tap_imbal.Count - 1 && tap_imbal.XMax >= (outTime + _timePad);
            
            if (!dataPrevious)
            {
                // Missing history is final for this time, so it is dropped from the queue.
                timequeue.Delete(0);
                return;
            }

            if (!dataFollowing)
            {
                // The time is left queued and retried on the next call, and later times wait
                // behind it until enough following data arrives.
                return;
            }
            
            var tapsOk = GetTapsOk(outTime, i);
            var cycleCountOk = GetCycleCountOk(i);

            if (tapsOk && cycleCountOk != false)
            {
                AddOutputRow(i);
            }   
            else
            {
                LogDroppingLine(tapsOk, outTime, cycleCountOk);    
            }

            // Reached after a row is added or a drop is logged, so each time is decided only once
            // here.
            timequeue.Delete(0);
        }

        private void LogDroppingLine(bool tapsOk, double outTime, bool cycleCountOk)
        {
            if (!tapsOk)
            {
                var result = "Not writing line for time " + outTime + ": taps or coarse not ok.";
                _errorLogger.LogData(result);
            }

            if (!cycleCountOk)
            {
                var result = "Not writing line for time " + outTime + ": cycle count not ok.";
                _errorLogger.LogData(result);
            }
        }

        /// <summary>
        /// Requires the four tap samples i-2 to i+1 to be identical. In high-resolution mode the
        /// four coarse samples at the same indices must also match, using the mode value at
        /// outTime.
        /// </summary>
        private bool GetTapsOk(double outTime, int i)
        {
            var isHighResMode = GetIsHighResMode(outTime);

            var tapOk = AllSame(tap_imbal.Y(i - 2), tap_imbal.Y(i - 1), tap_imbal.Y(i), tap_imbal.Y(i + 1));
            var coarseOk = AllSame(coarse_imbal.Y(i - 2), coarse_imbal.Y(i - 1), coarse_imbal.Y(i), coarse_imbal.Y(i + 1));

            var result = (!isHighResMode && tapOk) || (isHighResMode && tapOk && coarseOk);
            return result;
        }

        private bool GetIsHighResMode(double time)
        {
            var moduleModeFeedback = GetModuleFeedbackModeAtTime(time);
            var result = (moduleModeFeedback == ModuleFeedbackMode.HighResolution);
            return result;
        }

        private ModuleFeedbackMode GetModuleFeedbackModeAtTime(double time)
        {
            ModuleFeedbackMode result;
            try
            {
                // With no mode sample in the buffer this throws ArgumentException. During normal
                // processing it is logged, and the output time stays queued until a mode sample
                // arrives.
                result = (ModuleFeedbackMode)mode.YofX(time).Value;
            }
            catch (Exception)
            {
                string errorMessage = @"Error converting invalid module feedback mode: [" + mode.YofX(time) + @"] for time " + time + ".";
                _errorLogger.LogData(errorMessage);
                throw new ArgumentException(errorMessage);
            }

            return result;
        }

        /// <summary>
        /// True only when the counts at i-1, i and i+1 are consecutive after truncation to int; 41,
        /// 42, 43 passes, while 41, 43, 44 fails.
        /// </summary>
        private bool GetCycleCountOk(int i)
        {
            var result = (int) cycle_count.Y(i + 1) == (int) (cycle_count.Y(i) + 1) &&
                         (int) cycle_count.Y(i) == (int) (cycle_count.Y(i - 1) + 1);
            return result;
        }

        private void AddOutputRow(int index)
        {
            var outputRow = CreateOutputFileRowFromIndex(index);
            _outputDataRowList.Add(outputRow);
        }

        private OutputDataRow CreateOutputFileRowFromIndex(int index)
        {
            // Both rate formulas divide by this constant after dividing by the cycle-count step.
            const double sampleRate = 0.5;

            // Same time that was dequeued, so every value is taken at the row's own time.
            var outTime = tap_imbal.X(index);

            var outputDataRow = new OutputDataRow()
            {
                Time = outTime,
                CycleCount = cycle_count.YofX(outTime),
                SysTemp = sys_temp.YofX(outTime),
                TempStatus = temperature_status.YofX(outTime),
                ChamberStatus = chamber_status.YofX(outTime),
                ChamberPressure = chamber_pressure.YofX(outTime),
                FieldStatus = field_status.YofX(outTime),
                ThRes = th_res.YofX(outTime),
                ThResRate = (th_res.Y(index + 1) - th_res.Y(index - 1)) / (cycle_count.Y(index + 1) - cycle_count.Y(index - 1)) / sampleRate,
                Field = field.YofX(outTime),
                FieldRate = field.dYdXofX(outTime),
                CellImbal = cell_imbal.YofX(outTime),
                CellImbalRate = (cell_imbal.Y(index + 1) - cell_imbal.Y(index - 1)) / (cycle_count.Y(index + 1) - cycle_count.Y(index - 1)) / sampleRate,
                TapImbal = tap_imbal.YofX(outTime),
                CoarseImbal = coarse_imbal.YofX(outTime),
                FineImbal = fine_imbal.YofX(outTime),
                LoopImbal = loop_imbal.YofX(outTime),
            };

            return outputDataRow;
        }

        /// <summary>
        /// Keeps twice the pad before outTime so the pad window checked later stays intact; with
        /// outTime 200 and pad 10, samples before 180 go. timequeue is not cropped.
        /// </summary>
        private void PruneBuffers(double outTime)
        {
            var cropTime = outTime - 2 * _timePad;

            cycle_count.CropLeft(cropTime);
            tap_imbal.CropLeft(cropTime);
            coarse_imbal.CropLeft(cropTime);
            fine_imbal.CropLeft(cropTime);
            loop_imbal.CropLeft(cropTime);
            cell_imbal.CropLeft(cropTime);
            th_res.CropLeft(cropTime);
            sys_temp.CropLeft(cropTime);
            temperature_status.CropLeft(cropTime);
            chamber_status.CropLeft(cropTime);
            chamber_pressure.CropLeft(cropTime);
            field_status.CropLeft(cropTime);
            field.CropLeft(cropTime);
            mode.CropLeft(cropTime);
        }

        /// <summary>
        /// Drains every queued time at the end of a run. Each time is removed before it is checked,
        /// so a time that cannot yet be decided is skipped instead of retried, and times within the
        /// pad of the data's end are dropped.
        /// </summary>
        public void FlushRemainingLinesForOneShot()
        {
            while (timequeue.Count > 0)
            {
                var outTime = (double)timequeue.X(0);

                timequeue.Delete(0);

                if (!tap_imbal.XinRange(outTime))
                {
                    continue;
                }

                var i = tap_imbal.IndexOf(outTime);

                // Need: two previous and one after sample for each set of buffers (the tap check reads i-2)
                var dataPrevious = i > 1 && tap_imbal.XMin <= (outTime - _timePad);
                var dataFollowing = (i < tap_imbal.Count - 1) && tap_imbal.XMax >= (outTime + _timePad);

                if (!dataPrevious)
                {
                    continue;
                }

                if (!dataFollowing)
                {
                    continue;
                }

                var tapsOk = GetTapsOk(outTime, i);
                var cycleCountOk = GetCycleCountOk(i);

                if (tapsOk && cycleCountOk != false)
                {
                    AddOutputRow(i);
                }
                else
                {
                    LogDroppingLine(tapsOk, outTime, cycleCountOk);
                }
            }

            OutputDataLinesToFile();
            // double.MaxValue releases every remaining scan header, including those whose scan
            // produced no rows; the empty builder adds no extra rows.
            WritePendingScanHeaders(double.MaxValue, new StringBuilder());
        }

        /// <summary>
        /// Throws ArgumentException on null or no values and compares with default equality, so
        /// doubles must match exactly; (5, 5, 5, 5) is true while (5, 5, 5, 5.0001) is false.
        /// </summary>
        public static bool AllSame<T>(params T[] values)
        {
            if (values == null || values.Length == 0)
            {
                throw new ArgumentException();
            }

            return values.Distinct().Count() == 1;
        }
    }
}
