using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GenericFilter.Interfaces;
using BRIRIREX.Logger.Interfaces;

namespace GenericFilter
{
    /// <summary>
    /// Resamples rows of a growing input file onto a fixed output interval. Setup waits for the
    /// first call to ProcessNewData that finds data, because the column headers come from the input
    /// file.
    /// </summary>
    internal class FilterWidget
    {
        public static readonly string INIT_ERROR_TIMESTAMP_NAME_NOT_FOUND_IN_DATA_COL =
            "Error initializing Filter Widget: Failed to find time stamp column with name: ";

        public static readonly string INIT_WARNING_COMMENT_NAME_NOT_FOUND_IN_DATA_COL =
            "Warning initializing Filter Widget: Failed to find comment column with name: ";

        public static readonly string INIT_WARNING_COMMENT_NAME_NOT_FOUND_IN_CONFIG_OR_METADATA =
            "Warning initializing Filter Widget: Comment column name not found in config or in input file Meta Data.";

        private const string DEFAULT_TIMESTAMP_COL_NAME = "Time Stamp (sec)";

        public static readonly string INIT_ERROR_INVALID_FILTER_NAME =
            "Error: Could not find reflected type for invalid filter name: ";

        public static readonly string INIT_ERROR_NULL_FILTER_NAME =
            "Error: Trying to capitalize first letter of null or empty string for filter name.";

        private readonly IConfiguration _config;
        private readonly IDatFileReader _inFileReader;
        private readonly IDatFileWriter _outFileWriter;
        private readonly IInfoLogger _errLogger;

        private readonly List<OutputDef> _outColumns;
        private readonly Dictionary<string, List<string>> _incols;

        private string _timeStampColName = "";
        private string _commentColName = "";
        private bool _useCommentColumn = true;

        private bool _initialized;

        /// <summary>
        /// Kept between calls, so a params section whose END row comes in a later call is still
        /// passed through.
        /// </summary>
        private bool _inParamsSection;

        /// <summary>
        /// Set from the first buffered time stamp plus TimePad, so this starting value is never
        /// used for an output row.
        /// </summary>
        private double _outTime = Double.NegativeInfinity;


        public FilterWidget( IConfiguration config, IDatFileReader inFileReader, IDatFileWriter outFileWriter,
            IInfoLogger errorLogger )
        {
            _config = config;
            _inFileReader = inFileReader;
            _outFileWriter = outFileWriter;
            _errLogger = errorLogger;

            _outColumns = new List<OutputDef>();
            _incols = new Dictionary<string, List<string>>();
        }


        /// <summary>
        /// Order matters here. The time stamp and comment names must be known before the defaults
        /// are built, because the defaults skip those columns. Config outputs come after the
        /// defaults so they can replace a default in place. The time stamp and comment outputs are
        /// placed last so their positions match the input file.
        /// </summary>
        private void InitializeWidget()
        {
            var colHeaderList = _inFileReader.GetDataColumnHeaderList();

            foreach( var col in colHeaderList )
            {
                // Dictionary.Add throws on a repeated header name, so duplicate input column names
                // stop initialization.
                _incols.Add( col, new List<string>() );
            }

            //
            // This path attempts to establish the time stamp column name using three different methods
            // in this order of precedence:
            // 1.  From input parameter config file
            // 2.  From input data file header meta data
            // 3.  From predefined value set in the constant declaration
            //
            // From the colHeaderList, it will initialize _timeStampColName and _commentColName with
            // the cooresponding column header values.
            //
            SetTimeStampColumnName( colHeaderList );
            SetCommentColumnName( colHeaderList );


            //
            // At this point, we have _incols collection set up, and all the column names
            // for _timeStampColName and _commentColName are valid columns in the _incols collection.
            //


            //
            // The _outColumns collection contains the output filter definition from the config file.  
            // This method initializes the _outColumns definitions to pass through all other
            // columns found in the data file using a MeanFilter.  
            //
            CreateDefaultOutputs( colHeaderList );
            AddOutputsFromConfigFile( colHeaderList );

            //
            // At this point, the order and content of the _outColumns collection represents
            // the column order and content for the output data file that this widget will generate.
            // This method will ensure the TimeStamp and Comment columns are present in the
            // expected order.
            //
            HandleTimeStampAndCommentOutputs();

            //
            // Set up the output data file header metadata and the actual column headers
            //
            _outFileWriter.FileHeader = _inFileReader.GetFileHeader();
            _outFileWriter.DataHeader = GetDataHeaderFromOutCols();
            _outFileWriter.WriteData(); // Will write only header because no data has been added yet
        }


        /// <summary>
        /// Precedence is config, then header metadata, then the built-in default. Unlike the
        /// comment column, a name that is not an input header is an error that stops
        /// initialization.
        /// </summary>
        private void SetTimeStampColumnName( List<string> colHeaderList )
        {
            _timeStampColName = "";

            if (_config.Params.TimeStampColName != null)
            {
                _timeStampColName = _config.Params.TimeStampColName;
            }
            else if (_inFileReader.GetTimeColumnIndexFromHeaderMetaData() >= 0 )
            {
                _timeStampColName = colHeaderList[_inFileReader.GetTimeColumnIndexFromHeaderMetaData()];
            }
            else
            {
                _timeStampColName = DEFAULT_TIMESTAMP_COL_NAME;
            }

            if( !colHeaderList.Contains(_timeStampColName))
            {
                throw new InitializationException(INIT_ERROR_TIMESTAMP_NAME_NOT_FOUND_IN_DATA_COL +
                                                  _timeStampColName + ".");
            }
        }


        /// <summary>
        /// Same precedence as the time stamp, but there is no default. A missing or unknown name
        /// only logs a warning and turns off comment handling.
        /// </summary>
        private void SetCommentColumnName( List<string> colHeaderList )
        {
            _commentColName = "";

            if( _config.Params.CommentColName != null )
            {
                _commentColName = _config.Params.CommentColName;
            }
            else if( _inFileReader.GetCommentColumnIndexFromHeaderMetaData() >= 0 )
            {
                _commentColName = colHeaderList[_inFileReader.GetCommentColumnIndexFromHeaderMetaData()];
            }
            else
            {
                _errLogger.LogData( INIT_WARNING_COMMENT_NAME_NOT_FOUND_IN_CONFIG_OR_METADATA );
                _useCommentColumn = false;
            }

            if( !colHeaderList.Contains( _commentColName) )
            {
                _errLogger.LogData( INIT_WARNING_COMMENT_NAME_NOT_FOUND_IN_DATA_COL + _commentColName );
                _useCommentColumn = false;
            }
        }


        /// <summary>
        /// Runs only when InitForPassthrough is set. Every other input column gets a MeanFilter
        /// spanning one output interval, added in input order.
        /// </summary>
        private void CreateDefaultOutputs( List<string> colHeaderList )
        {
            if( _config.Params.InitForPassthrough )
            {
                foreach( var columnName in colHeaderList )
                {
                    // Any header containing COMMENT in any letter case is skipped too, not just
                    // the chosen comment column.
                    if( !(columnName.Equals( _timeStampColName )
                        || columnName.Equals( _commentColName )
                        || columnName.ToUpper().Contains( "COMMENT" )) )
                    {
                        // Position in the input row, used later to pick this field out of each
                        // split line.
                        var index = colHeaderList.FindIndex( delegate( String x ) { return x == columnName; } );

                        var outputDef = new OutputDef
                        {
                            Filter = new GenericFilter.Filters.MeanFilter(),
                            inColumn = columnName,
                            outColumn = columnName,
                            dataFileColumnIndex = index
                        };
                        outputDef.Filter.AddParam( "time_range", _config.Params.OutputIntervalSeconds );

                        _outColumns.Add( outputDef );
                    }
                }
            }
        }
        

        /// <summary>
        /// Each config entry names a filter class by its short name. For example, "mean" resolves
        /// to GenericFilter.Filters.MeanFilter. An entry whose Out matches an existing output
        /// replaces it at the same position; otherwise it is appended, so a later entry with the
        /// same Out wins.
        /// </summary>
        private void AddOutputsFromConfigFile( List<string> colHeaderList )
        {
            foreach (var outputDefDict in _config.Outputs)
            {
                // Used reflection to create the correct type of filter derived from BaseFilter
                var temp = "GenericFilter.Filters." + FirstCharToUpper(outputDefDict.Filter) + "Filter";
                // With a namespace-qualified name and no assembly name, Type.GetType searches only
                // the calling assembly and mscorlib, so filter classes must live in this assembly.
                var type = Type.GetType(temp);

                if (type != null)
                {
                    var instance = Activator.CreateInstance(type);
                    // The resolved type must derive from BaseFilter or this cast throws.
                    var baseFilter = (BaseFilter)instance;

                    baseFilter.AddParam("time_range", Convert.ToDouble(outputDefDict.TimeRange));
                    baseFilter.AddParam("separator", outputDefDict.Separator);

                    // Index is -1 when In is not an input header.
                    var index = colHeaderList.FindIndex(delegate(String x) { return x == outputDefDict.In; });

                    var outputDef = new OutputDef
                    {
                        Filter = (BaseFilter) instance,
                        inColumn = outputDefDict.In,
                        outColumn = outputDefDict.Out,
                        dataFileColumnIndex = index
                    };

                    var tmpIndex = _outColumns.FindIndex(delegate(OutputDef x) { return x.outColumn == outputDef.outColumn ; });
                    if (tmpIndex != -1)
                    {
                        _outColumns.RemoveAll(delegate(OutputDef x) {return x.outColumn == outputDef.outColumn; });
                        _outColumns.Insert(tmpIndex, outputDef);
                    }
                    else
                    {
                        _outColumns.Add(outputDef);
                    }
                }
                else
                {
                    throw new InitializationException(INIT_ERROR_INVALID_FILTER_NAME + "[" + temp + "].");
                }
            }
        }


        /// <summary>
        /// The column that comes first in the input is placed first, so the second insert lands at
        /// its input position without being shifted by the first. Example: a time stamp at input
        /// position 0 and a comment at 3 are placed at 0, then at 3.
        /// </summary>
        private void HandleTimeStampAndCommentOutputs()
        {
            var colHeaderList = _inFileReader.GetDataColumnHeaderList();
            var timeStampIndex = colHeaderList.FindIndex(delegate(String x) { return x == _timeStampColName; });

            // If using comment column, determine which is first column in input file
            // Output files will match input order.
            if( _useCommentColumn )
            {
                var commentIndex = colHeaderList.FindIndex( delegate( String x ) { return x == _commentColName; } );

                if( timeStampIndex < commentIndex )
                {
                    HandleTimeStampOutput( timeStampIndex );
                    HandleCommentOutput( commentIndex );
                }
                else if( commentIndex < timeStampIndex )
                {
                    HandleCommentOutput( commentIndex );
                    HandleTimeStampOutput( timeStampIndex );
                }
                else
                {
                    // Only reachable when both names resolve to the same header.
                    throw new InitializationException( "Error creating outputs: In input datafile, time stamp and comment columns are equal." );

                }
            }
            else
            {
                HandleTimeStampOutput( timeStampIndex );
            }
        }


        /// <summary>
        /// Moves an existing time stamp output, matched by input name, to its input position, or
        /// inserts a MeanFilter output there. A position past the last output places it last.
        /// </summary>
        private void HandleTimeStampOutput( int tIndex )
        {
            var tsFilterIndex = _outColumns.FindIndex(delegate(OutputDef x) { return x.inColumn == _timeStampColName; });
            if (tsFilterIndex != -1)
            {
                if( tsFilterIndex != tIndex )
                {
                    // Timestamp exists in outcols list, but not at the right index.
                    // We need to reorder the list to match gen_column_data_file order
                    var outCol = _outColumns[tsFilterIndex];
                    _outColumns.RemoveAt( tsFilterIndex );
                    _outColumns.Insert( Math.Min( tIndex, _outColumns.Count ), outCol );
                }
            }
            else
            {
                // The param section did not include a req for the timestamp column.
                // Inject a default
                var outputDef = new OutputDef
                {
                    Filter = new GenericFilter.Filters.MeanFilter(),
                    inColumn = _timeStampColName,
                    outColumn = _timeStampColName,
                    dataFileColumnIndex = tIndex
                };
                outputDef.Filter.AddParam( "time_range", _config.Params.OutputIntervalSeconds );

                _outColumns.Insert( Math.Min( tIndex, _outColumns.Count ), outputDef );
            }
        }


        /// <summary>
        /// Same placement rule as the time stamp, but the default output concatenates strings
        /// instead of averaging.
        /// </summary>
        private void HandleCommentOutput( int cIndex )
        {
            var colFilterIndex = _outColumns.FindIndex(delegate(OutputDef x) { return x.inColumn == _commentColName; });
            if (colFilterIndex != -1)
            {
                if( colFilterIndex != cIndex )
                {
                    // Comment column exists in outcols list, but not at the right index.
                    // We need to reorder the list to match gen_column_data_file order
                    var outCol = _outColumns[colFilterIndex];
                    _outColumns.RemoveAt( colFilterIndex );
                    _outColumns.Insert( Math.Min( cIndex, _outColumns.Count ), outCol );
                }
            }
            else
            {
                // The param section did not include a req for the comment column.
                // Inject a default
                var outputDef = new OutputDef
                {
                    Filter = new GenericFilter.Filters.StringConcatFilter(),
                    inColumn = _commentColName,
                    outColumn = _commentColName,
                    dataFileColumnIndex = cIndex
                };
                outputDef.Filter.AddParam( "time_range", _config.Params.OutputIntervalSeconds );

                _outColumns.Insert( Math.Min( cIndex, _outColumns.Count ), outputDef );
            }
        }
 

        /// <summary>
        /// Example: "mean" becomes "Mean". Only the first character changes, so the rest of the
        /// config name must match the class name exactly.
        /// </summary>
        private string FirstCharToUpper(string input)
        {
            if (String.IsNullOrEmpty(input))
            {
                throw new InitializationException(INIT_ERROR_NULL_FILTER_NAME);
            }

            return input.First().ToString().ToUpper() + input.Substring(1);
        }


        /// <summary>
        /// Processes buffered input lines for about one second at most, then flushes the output.
        /// Returns true while unread lines remain, so the caller can call again. The call that
        /// initializes reads no data lines. Initialization errors, and any failure of that setup,
        /// are logged and rethrown; any other exception is logged and swallowed.
        /// </summary>
        public bool ProcessNewData()
        {
            const int timeLimitMs = 1000;
            var startTime = DateTime.UtcNow;
 
            try
            {
                _inFileReader.ReadFile();

                while( _inFileReader.HasData() && ( DateTime.UtcNow - startTime ).TotalMilliseconds < timeLimitMs )
                {
                    if( !_initialized )
                    {
                        try
                        {
                            InitializeWidget();
                        }
                        catch( Exception e ) when ( !( e is InitializationException ) )
                        {
                            // A failed setup leaves half-filled state, so it is not tried again.
                            throw new InitializationException( e.Message );
                        }
                        _initialized = true;
                        // Leaves all data lines for the next call; HasData stays true so the
                        // caller comes back.
                        break;
                    }

                    var dataLine = _inFileReader.GetNextDataLine();
                    var dataList = dataLine.Split( new char[] {','} ).ToList();


                    if( _config.Params.ParamSectionPassthrough && _useCommentColumn )
                    {
                        // Check for params section
                        if( dataList[GetInputDataFileColumnIndex( _commentColName )] == "BEGIN:PARAMS" && !_inParamsSection )
                        {
                            _inParamsSection = true;
                        }
                        else if( dataList[GetInputDataFileColumnIndex( _commentColName )] == "END:PARAMS" )
                        {
                            if( _inParamsSection )
                            {
                                _inParamsSection = false;
                                // Skips filtering so the END row is written once, unfiltered.
                                OutputUnfilteredRow( dataList );
                                continue;
                            }
                        }
                    }

                    if( _inParamsSection )
                    {
                        OutputUnfilteredRow( dataList );
                    }
                    else
                    {
                        var inCurrentTimeInSec = Convert.ToDouble(dataList[GetInputDataFileColumnIndex(_timeStampColName)]);

                        // Example: with a last buffered time of 10.0 and MaxInputGap 5, an input
                        // at 15.5 restarts resampling but one at 15.0 does not. With TimePad 0.5
                        // and an input at 12.0, the next output time is 12.5.
                        if (_incols[_timeStampColName].Count == 0 || inCurrentTimeInSec > (_config.Params.MaxInputGap + Convert.ToDouble(_incols[_timeStampColName].Last())))
                        { 
                            // No buffered data yet, or a large gap since last input data point.
                            // Initialize buffer with out = in for this new first value.
                            _outTime = inCurrentTimeInSec + Convert.ToDouble(_config.Params.TimePad);
                            // Cleared before the current row is added, so the new buffers start
                            // with this row.
                            ClearAllColumnBuffers();
                        }

                        // Every input column is buffered, even one without an output, so index i
                        // in each buffer refers to the same input row.
                        foreach (string columnName in _incols.Keys)
                        {
                            _incols[columnName].Add( dataList[GetInputDataFileColumnIndex( columnName )]);

                            // One row is added per pass, so removing one sample keeps each buffer
                            // at most RowBufferSize long.
                            if (_incols[columnName].Count > _config.Params.RowBufferSize)
                            {
                                // Remove oldest samples until buffer length is appropriate
                                _incols[columnName].Remove(_incols[columnName].First());
                            }
                        }

                        bool earliestSampleFound = false;
                        bool latestSampleFound = false;

                        // A continue in a do-while jumps to the condition, so the interval only
                        // advances while the latest sample still reaches past the window. Example:
                        // TimePad 0.5, interval 1, buffer 10.0 to 14.0 and _outTime 10.0. There is
                        // no row at 10.0, since no sample is at or before 9.5. Rows follow at
                        // 11.0, 12.0 and 13.0, then output stops at 14.0 until a sample at 14.5 or
                        // later arrives.
                        do
                        {
                            // True when the earliest data point in buffers is past the first filter window
                            earliestSampleFound = Convert.ToDouble(_incols[_timeStampColName].First()) <= (_outTime - _config.Params.TimePad);

                            // True when the latest data point in the buffer goes beyond the last filter window
                            latestSampleFound = Convert.ToDouble(_incols[_timeStampColName].Last()) >= (_outTime + _config.Params.TimePad);

                            if (!earliestSampleFound)
                            {
                                // We're waiting for enough new input data to come in
                                _outTime += _config.Params.OutputIntervalSeconds;
                                continue;
                            }
                            if (!latestSampleFound)
                            {
                                // We're waiting for enough new input data to come in
                                break;
                            }

                            // A row is emitted only when buffered samples reach both edges of the
                            // window from _outTime minus TimePad to _outTime plus TimePad.
                            OutputFilteredRowAtTime(_outTime);
                            _outTime += _config.Params.OutputIntervalSeconds;

                        }
                        while (latestSampleFound);
                    }
                }

                if (_initialized)
                {
                    // Flushes the rows recorded in this call. Skipped before initialization, since
                    // the output header is not set yet.
                    _outFileWriter.WriteData();
                }
            }
            catch( InitializationException ie )
            {
                var errorMsg = "Filter Widget initialization failed: " + ie.Message;
                Console.WriteLine( errorMsg );
                _errLogger.LogData( errorMsg );

                throw new InitializationException( errorMsg );
            }
            catch( Exception e )
            {
                var errorMsg = "ProcessNewData failed with exception: " + e.Message;
                Console.WriteLine( errorMsg );
                _errLogger.LogData( errorMsg );
            }

            return _inFileReader.HasData();
        }


        /// <summary>
        /// Maps an input column name to its position in the input row. The name must be an input
        /// header; otherwise the index is -1 and the list indexer throws.
        /// </summary>
        private int GetInputDataFileColumnIndex( string columnName )
        {
            return _inFileReader.GetDataColumnHeaderList().IndexOf( columnName );
        }


        private void ClearAllColumnBuffers()
        {
            foreach( var inColumnName in _incols.Keys )
            {
                _incols[inColumnName].Clear();
            }
        }


        /// <summary>
        /// Writes input fields as they are, one per output column in output order, with an empty
        /// field where the row has no value.
        /// </summary>
        private void OutputUnfilteredRow( List<string> dataList )
        {
            var outDataFieldList = new List<string>();

            foreach (var outDef in _outColumns)
            {
                var i = _outColumns.FindIndex(x => x.outColumn == outDef.outColumn);
                if (dataList.Count > i && dataList[GetInputDataFileColumnIndex(outDef.inColumn)] != null)
                {
                    outDataFieldList.Add( dataList[GetInputDataFileColumnIndex(outDef.inColumn)] );
                }
                else
                {
                    outDataFieldList.Add("");
                }
            }

            var dataStringToLog = String.Join(",", outDataFieldList);
            _outFileWriter.RecordDataLine(dataStringToLog);
        }


        private void OutputFilteredRowAtTime( double outTime )
        {
            var outDataFieldList = new List<string>();

            // Convert string array of time stamps into double array for easier math
            var inTime = _incols[_timeStampColName].Select(x => Double.Parse(x)).ToArray();

            foreach (var outDef in _outColumns)
            {
                var outValueAsString = "";

                try
                {
                    outValueAsString = outDef.Filter.Eval(inTime, _incols[outDef.inColumn].ToArray(), outTime);
                }
                catch (Exception ex)
                {
                    var errorMsg = outDef.outColumn + " filter [" + outDef.Filter.GetType() + "] failed with exception: " + ex.Message +
                                    " Logging null for output time = " + outTime + ".";
                    _errLogger.LogData(errorMsg);
                }

                outDataFieldList.Add( outValueAsString );
            }

            var dataStringToLog = String.Join(",", outDataFieldList);
            _outFileWriter.RecordDataLine(dataStringToLog);
        }


        /// <summary>
        /// Follows the order of _outColumns, so header names and data fields line up.
        /// </summary>
        private string GetDataHeaderFromOutCols()
        {
            string colHeaderList = "";
            bool firstCol = true;

            foreach (var outCol in _outColumns)
            {
                if (firstCol)
                {
                    colHeaderList += outCol.outColumn;
                    firstCol = false;
                }
                else
                {
                    colHeaderList += "," + outCol.outColumn;
                }
            }

            return colHeaderList;
        }
    }
}
