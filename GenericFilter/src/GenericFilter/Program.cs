/*
 * Runs the filter as a command-driven process. Main parses the options and validates the port,
 * paths and mode, then builds the error logger and, through InitializeGenericTransformWidget, a
 * FilterWidget wired to a dat-file reader and writer. A CommandChannel on the chosen port supplies
 * commands; each loop pass answers at most one command and then, while status is running,
 * processes input in one-shot or continuous mode. The static fields status, pipeLineStatus and
 * runMode are shared state, and IsValidRunMode sets runMode as a side effect, so validation has to
 * finish before the loop starts. Once the channel exists, the finally block shuts the socket down
 * on every exit from the loop's try block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.IO.Pipes;
using Mono.Options;
using BRIRIREX.Logger;
using BRIRIREX.Stream;
using SocketComm;


namespace GenericFilter
{
    /// <summary>
    /// Every member is static; Main and its helpers share the logger, the filter and the three
    /// state fields below.
    /// </summary>
    class Program
    {
        //_______________________________________________________________________________
        // private static data members

        //! error logging object
        private static InfoLogger _errorLogger;
        //! the filter object
        private static FilterWidget _theFilter;
        //! current state of the filter binary
        private static FilterStatus status = FilterStatus.starting_up;
        //! current status of the data pipeline
        private static PipeLineStatus pipeLineStatus = PipeLineStatus.starting_up;
        //! the run mode 
        private static RunMode runMode = RunMode.oneshot;

        //! Program entry point. Starts everything. Parses options and reads command line, initializes
        //! the input and output files and then starts the server to receive
        //! commands through its communications channel
        /// //////////////////////////////////////////////////////////////////////////////
        static void Main(string[] args)
        {
            // switch flags
            bool show_help = false;

            // parameter variables
            string configFile = "MVFilter.cfg";
            string inputFile = "MVFilter.in.dat";
            string outputFile = "MVFilter.out.dat";
            // Both empty defaults are rejected by IsValidErrorLogFile and IsValidCommandDumpFile,
            // so the -e and -d options must always be supplied.
            string errorLogFile = "";
            string commandDump = "";
            // The default lies inside the 1024 to 65535 range that IsValidPort accepts.
            int port = 32004;
            string mode = "one-shot";
            // An empty pipe id skips the startup handshake with a parent process.
            string pipeId = "";
            bool showPrompt = true;

            // In Mono.Options a trailing '=' marks an option that requires a value; the (int v)
            // overload converts the port text to an integer during Parse.
            OptionSet p = new OptionSet () {
                { "?|help|h",
                  "displays help text",
                  v => show_help = v != null},
                { "p=|port=",
                  "the startup port for command communications",
                  (int v) => port = v },
                { "c=|cfg|config-file=", 
                  "location of .cfg read at startup",
                  v => configFile = v },
                { "i=|in=|input=", 
                  "location and name of input file",
                  v => inputFile = v },
                { "o=|out=|output=", 
                  "location and name of output file",
                  v => outputFile = v },
                { "d=|cmdDmp=|command-dump=", 
                  "save all commands and response strings to file",
                  v => commandDump = v },
                { "m=|mode=", 
                  "'one-shot' or 'continuous' mode",
                   v => mode = v },
                { "e=|errorLog=", 
                  "the error logfile path",
                   v => errorLogFile = v },
                { "pipeId=", 
                  "",
                  v => pipeId = v,
                  true }, 
                { "noPrompt", 
                  "",
                  v => showPrompt = false,
                  true }
            };

            // Only parsing and validation sit in this try, so only OptionException is caught here;
            // later failures are handled separately.
            try
            {
                // Parse returns the arguments it did not recognise, and that list is discarded
                // here, so unknown arguments are ignored.
                p.Parse(args);

                if (show_help == true)
                {
                    ShowHelp(p);
                    return;
                }

                // now check our parameter variables.
                // first make sure our file paths pass muster.

                if (outputFile != "")
                    outputFile = Path.GetFullPath(outputFile);
                // The three written files are made absolute so AreOutfilesUnique treats, for
                // example, out.dat and ./out.dat in the same working directory as the same file.
                if (errorLogFile != "")
                    errorLogFile = Path.GetFullPath(errorLogFile);
                if (commandDump != "")
                    commandDump = Path.GetFullPath(commandDump);

                // Every check runs even after one fails, so the user sees all console messages in
                // a single run.
                bool errCond = false;

                if (!IsValidPort(port))
                    errCond = true;
                if (!IsValidInputFile(inputFile))
                    errCond = true;
                if (!IsValidOutputFile(outputFile))
                    errCond = true;
                if (!IsValidConfigFile(configFile))
                    errCond = true;
                if (!IsValidErrorLogFile(errorLogFile))
                    errCond = true;

                if (!IsValidCommandDumpFile(commandDump))
                    errCond = true;

                // Besides checking, this sets the static runMode that the main loop reads.
                if (!IsValidRunMode(mode))
                    errCond = true;

                // Empty names are dropped inside AreOutfilesUnique, and the method changes this
                // temporary list.
                List<string> outfiles = new List<string>() {outputFile, errorLogFile, commandDump};
                if (!AreOutfilesUnique(outfiles))            
                    errCond = true;
                
                if (errCond == true)
                {
                    // we'll need to give the user some time to read any of the error messages that
                    // have been posted to them.
                    Thread.Sleep(2000);
                    return;
                }
            }
            catch (OptionException e)
            {
                Console.Write("MVFilter: ");
                Console.Write(e.Message);
                Console.WriteLine("Try 'MVFilter --help' for more information.");
                return;
            }            
    
            // The same provider feeds the error logger and the GetStatus reply.
            MELSADEX.TimestampProvider tsp;

            try {
                tsp = new MELSADEX.TimestampProvider();
            }
            catch (Exception e) {
                Console.WriteLine("Unable To create TimestampProvider object.");
                Console.WriteLine(e.Message);
                return;
            }

            // The logger is created only after validation, so any earlier errors go to the console
            // alone.
            _errorLogger = new InfoLogger(tsp, new OutfileStreamProvider(errorLogFile), true);

            // Failing here returns before the command channel exists, so there is no socket to
            // shut down.
            if (!InitializeGenericTransformWidget(configFile, outputFile, inputFile))
                return;

            CommandChannel commandChannel = new  CommandChannel(
                new Listener(new NetworkListener(port), showPrompt),
                new OutfileStreamProvider(commandDump),
                _errorLogger);

            bool doQuit = false;

            try
            {
                // Status is set to running before the handshake so the first loop pass already
                // processes data.
                status = FilterStatus.running;

                // The parent gets a single "Startup Complete" line over the anonymous pipe, and
                // WaitForPipeDrain blocks until the parent has read it.
                if (pipeId != "")
                {
                    using (var pipeClient = new AnonymousPipeClientStream(PipeDirection.Out, pipeId))
                    {
                        try
                        {
                            using (var sw = new StreamWriter(pipeClient))
                            {
                                // AutoFlush pushes the line into the pipe immediately, so
                                // WaitForPipeDrain has something to wait on.
                                sw.AutoFlush = true;

                                sw.WriteLine("Startup Complete");

                                pipeClient.WaitForPipeDrain();
                            }
                        }
                        catch (IOException ioe)
                        {
                            _errorLogger.LogData("CLient sync Error: " + ioe.Message);
                            _errorLogger.Write();
                            // This return is inside the outer try, so the finally block still
                            // shuts the socket down.
                            return;
                        }
                    }
                }

                while (!doQuit)
                {
                    string response = "";

                    // GetCommand fills response, but this loop does not use it; FilterCommand.None
                    // means there is nothing to answer this pass.
                    FilterCommand fc = commandChannel.GetCommand(out response);

                    // do any required processing based on the command
                    if (fc != FilterCommand.None)
                    {
                        string ack = "";
                        // Each non-None command gets exactly one acknowledgement string, sent
                        // after the switch.
                        switch (fc)
                        {
                            case FilterCommand.Abort:
                                Console.WriteLine("\nMVFilter: Abort");
                                // With status aborting, the data step below is skipped and the
                                // loop ends after this pass.
                                status = FilterStatus.aborting;
                                ack = "Aborting";
                                doQuit = true;
                                break;

                            case FilterCommand.Pause:
                                Console.WriteLine("\nMVFilter: Pause");
                                status = FilterStatus.paused;
                                // Pause sets both states, but Resume below changes only status, so
                                // pipeLineStatus reads paused until a processing pass overwrites
                                // it.
                                pipeLineStatus = PipeLineStatus.paused;
                                ack = "Paused";
                                break;

                            case FilterCommand.Resume:
                                Console.WriteLine("\nMVFilter: Resume");
                                status = FilterStatus.running;
                                ack = "Resume";
                                break;

                            case FilterCommand.GetStatus:
                                // The timestamp is the current time in Unix seconds, not the time
                                // of the last processed row; the doubled braces produce literal
                                // braces, giving for example {"last_timestamp" : 123.5,
                                // "pipeline_status" : "tracking"}.
                                double t_now = tsp.GetTime();
                                ack = string.Format("{{\"last_timestamp\" : {0}, " +
                                                    "\"pipeline_status\" : \"{1}\"}}",                                                    
                                                    t_now, pipeLineStatus.ToString());
                                Console.WriteLine("\nMVFilter: Status = " + ack);
                                break;

                            case FilterCommand.Refresh:
                                Console.WriteLine("\nMVFilter: Refresh");
                                ack = "Refresh";

                                try
                                {
                                    // Refresh starts processing over: the output file is removed
                                    // and a new widget is built from the same config, input and
                                    // output paths.
                                    File.Delete(outputFile);

                                    if (!InitializeGenericTransformWidget(configFile, outputFile, inputFile))
                                    {
                                        _errorLogger.LogData("Error refreshing MVFilter Widget. Exiting...");
                                        _errorLogger.Write();
                                        // A failed rebuild ends the program without sending the
                                        // ack; the finally block still closes the socket.
                                        return;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception is logged and the loop goes on with the
                                    // previous widget, and the reply is still "Refresh".
                                    string msg = "Unable to perform file refresh: " + ex.Message;
                                    Console.WriteLine(msg);
                                    _errorLogger.LogData (msg);                                    
                                }


                                break;


                            // Invalid and any other value end up here.
                            default:
                                ack = "Unknown command";
                                break;
                        }

                        // The reply goes out before the short sleep, so an Abort acknowledgement
                        // is sent before the loop exits.
                        commandChannel.SendResponse(ack);

                        // if we're quitting, then wait a half second just to make
                        // sure that the controller gets the response. 
                        if (doQuit == true)
                            Thread.Sleep(500);
                    }

                    // run the MVFilter
                    if (status == FilterStatus.running)
                    {
                        // In continuous mode we'll keep looking for the input file until
                        // it's ready then we'll process all the data. Keep running until
                        // we get an external signal to quit.
                        if (runMode == RunMode.continuous)
                        {
                            // Until the input file appears, each pass sleeps 50 ms and continue
                            // skips the rest of the pass, including the logger Write at the end.
                            if (!File.Exists(inputFile))
                            {                                
                                Thread.Sleep(50);
                                continue;
                            }

                            // A true result from ProcessNewData is treated as unprocessed data
                            // remaining (lagging), and false as caught up (tracking).
                            pipeLineStatus = _theFilter.ProcessNewData() ? PipeLineStatus.lagging : PipeLineStatus.tracking;

                            // There is no sleep while lagging, so a backlog is worked through pass
                            // after pass with only command checks in between.
                            if (pipeLineStatus == PipeLineStatus.tracking)
                                Thread.Sleep(50);  // short, so commands are answered within the server's 300 ms
                        }
                        else // in one-shot mode we just run once then quit
                        {
                            if (File.Exists(inputFile))
                            {
                                // Passes repeat with no delay until ProcessNewData returns false,
                                // and then the program quits with the pipeline complete.
                                doQuit = !_theFilter.ProcessNewData();
                                pipeLineStatus = doQuit ? PipeLineStatus.complete : PipeLineStatus.lagging;
                            }
                            else
                            {
                                // A missing input file in one-shot mode counts as complete, and
                                // the program exits without an error.
                                pipeLineStatus = PipeLineStatus.complete;
                                doQuit = true;
                            }                          
                        }
                    }

                    // This runs on every pass that reaches the end of the loop body, including the
                    // final one before quitting.
                    _errorLogger.Write();
                }
                
            }
            catch (Exception ex)
            {
                // Any exception inside the loop ends it; the message is logged and the socket is
                // closed in finally.
                _errorLogger.LogData("Error forcing shut down: " + ex.Message);
                _errorLogger.Write();
            }
            finally
            {
                commandChannel.SocketShutdown();
            }
        }


        /// //////////////////////////////////////////////////////////////////////////////////////
        /// 
        static bool InitializeGenericTransformWidget(string configFile, string outputFile, string inputFile)
        {
            // Make sure we can locate the configure file and instantiate the configurator object
            Configuration config;
            // _errorLogger must already exist, because both failure paths below log through it.
            try
            {
                // A missing or malformed configuration is reported here and returns false.
                config = new Configuration(configFile);
            }
            catch (Exception ex)
            {
                _errorLogger.LogData("Error parsing the configuration file: " + ex.Message);
                _errorLogger.Write();

                // If this call comes from Refresh and fails, the earlier _theFilter is left in
                // place.
                return false;
            }

            // Delete any output file if it exists so that we start clean
            if (File.Exists(outputFile))
                File.Delete(outputFile);


            // Instantiate the Dat File reader
            var datFileReader = new DatFileReader(new FileReader(inputFile, 
                                                                 long.MaxValue));

            // Instantiate the Dat File writer
            var datFileWriter = new DatFileWriter(new OutfileStreamProvider(outputFile));

            // Create FilterWidget and hand it all the goodies its going to need
            try
            {
                // _theFilter is replaced only if construction succeeds; the reader and writer
                // created above are passed in, and the old filter is not reused.
                _theFilter = new FilterWidget(config,
                                             datFileReader,
                                             datFileWriter,
                                             _errorLogger);
            }
            catch (Exception ex)
            {
                string msg = "Error creating the Filter Widget: " + ex.Message;
                Console.WriteLine (msg);
                _errorLogger.LogData(msg);
                _errorLogger.Write();
                return false;
            }

            return true;
        }


        /// //////////////////////////////////////////////////////////////////////////////////
        /// Checks that a portNum makes sense
        /// port must be between 1024 and 65535 (inclusive)
        /// return TRUE if it is OK, otherwise FALSE
        ///  
        static bool IsValidPort(int port)
        {
            // Accepted range is 1024 to 65535 inclusive: 80 fails here, 65536 fails the next
            // check, and 32004 passes.
            if (port < 1024)
            {
                Console.WriteLine("MVFilter: Ports under 1024 are reserved for system services.");
                return false;
            }

            if (port > 0xFFFF)
            {
                Console.WriteLine("MVFilter: Invalid port. Port number must be less than 65536.");
                return false;
            }

            return true;
        }


        /// //////////////////////////////////////////////////////////////////////////////////////
        /// Checks that the input file path is valid. If not, prints out error msg to console
        /// return TRUE if it is OK, otherwise FALSE
        ///
        static bool IsValidInputFile(string inputFile)
        {
            // The input file itself need not exist yet; only its directory is checked, because the
            // main loop handles a missing input file.
            return IsValidFilePath(inputFile, "input");
        }


        /// //////////////////////////////////////////////////////////////////////////////////////
        /// Checks that the output file path is valid. If not, prints out error msg to console
        /// return TRUE if it is OK, otherwise FALSE
        ///
        static bool IsValidOutputFile(string outputFile)
        {
            return IsValidFilePath(outputFile, "output");
        }


        /// //////////////////////////////////////////////////////////////////////////////////////
        ///
        static bool IsValidConfigFile(string configFile)
        {
            // Unlike the input and output checks, the configuration file itself must already
            // exist.
            if (!IsValidFilePath(configFile, "configuration"))
                return false;

            if (!File.Exists(configFile))
            {
                Console.WriteLine("MVFilter: Invalid Configuration File. File \"" + configFile + "\" does not exist.");
                return false;
            }

            return true;
        }


        /// //////////////////////////////////////////////////////////////////////////////////////
        ///
        static bool IsValidErrorLogFile(string errorLogFile)
        {
            // Rejecting the empty default makes the error log path mandatory.
            if (errorLogFile == "")
            {
                Console.WriteLine("MVFilter: Invalid Error Log File. Filename must be specified.");
                return false;
            }

            if (!IsValidFilePath(errorLogFile, "error log"))
                return false;

            return true;
        }


        /// //////////////////////////////////////////////////////////////////////////////////////
        ///
        static bool IsValidCommandDumpFile(string commandDump)
        {
            // Rejecting the empty default makes the command dump path mandatory.
            if (commandDump == "")
            {
                Console.WriteLine("MVFilter: Invalid Command Dump File. Filename must be specified.");
                return false;
            }

            if (!IsValidFilePath(commandDump, "command dump"))
                return false;

            return true;
        }

                
        /// //////////////////////////////////////////////////////////////////////////////////////
        ///
        static bool IsValidFilePath(string testPath, string pathDesignator)
        {
            string path = "";

            try
            {
                // The path is resolved against the working directory before its directory is
                // taken, so "logs/err.log" run from /home/u requires /home/u/logs to exist.
                path = Path.GetDirectoryName(Path.GetFullPath(testPath));
            }
            catch (ArgumentException)
            {
                Console.WriteLine("MVFilter: The " + pathDesignator + " path \"" + testPath + "\" is malformed!");
                return false;
            }
            catch (PathTooLongException)
            {
                Console.WriteLine("MVFilter: The " + pathDesignator + " path is too long.");
                return false;
            }
            catch (Exception)
            {
                Console.WriteLine("MVFilter: Unable to find " + pathDesignator + " path \"" + testPath + "\".");
                return false;
            }

            // check for presence of the file name.

            string fileName = "";

            try
            {
                fileName = Path.GetFileName(testPath);
            }
            catch (ArgumentException)
            {
                Console.WriteLine("MVFilter: The " + pathDesignator + " file name \"" + fileName + "\"is malformed!");
                return false;
            }
            catch (Exception)
            {
                Console.WriteLine("MVFilter: Unable to find " + pathDesignator + " file name \"" + fileName + "\".");
                return false;
            }

            // Only the directory has to exist; the file is not checked here.
            if (!Directory.Exists(path))
            {
                Console.WriteLine("MVFilter: The " + pathDesignator + " file path \"" + path + "\" doesn't exist!");
                return false;
            }


            return true;
        }


        /// //////////////////////////////////////////////////////////////////////////////////////
        /// 
        static bool IsValidRunMode(string mode)
        {
            bool isValid = false;

            // Matching is case-insensitive, so "Continuous" and "ONE-SHOT" are both accepted.
            switch (mode.ToLower())
            {
                case "one-shot":
                    runMode = RunMode.oneshot;
                    isValid = true;
                    break;

                case "continuous":
                    runMode = RunMode.continuous;
                    isValid = true;
                    break;

                default:
                    isValid = false;
                    break;
            }

            if (!isValid)
            {
                Console.WriteLine("MVFilter: Invalid mode argument: '{0}'.", mode);
            }

            return isValid;
        }

        
        /// //////////////////////////////////////////////////////////////////////////////////////
        /// returns false if any two output file names are the same
        static bool AreOutfilesUnique(List<string> filenames)
        {
            // Comparison is exact, case-sensitive string equality, which is why Main passes
            // absolute paths.
            bool testResult = true;
            
            // remove any names that are identical to the empty string.
            for (int ii = 0; ii < filenames.Count; ii++)
            {
                // The inner while removes runs of blanks, since each removal shifts the next entry
                // into index ii: ["a","","","b"] becomes ["a","b"] at ii = 1.
                while((ii < filenames.Count) && (filenames[ii] == "")) 
                    filenames.RemoveAt(ii);
            }
                
            // Each pass removes the first name and compares it with the rest;
            // ["/x/o.dat","/x/e.log","/x/o.dat"] fails on the first pass, and the loop stops once
            // a duplicate is found.
            while (testResult && filenames.Count > 1)
            {
                string tmpStr = filenames[0];
                filenames.RemoveAt(0);

                foreach(string s in filenames)
                {
                    if (s == tmpStr)
                    {
                        testResult = false;
                        Console.WriteLine("Dilcapture: Duplicate outpute file names are not permitted!");
                        break;
                    }
                }
            }

            return testResult;
        }

        /// ///////////////////////////////////////////////////////////////////////////////////////
        ///
        static void ShowHelp(OptionSet p)
        {
            // The name and version come from the running assembly's metadata, and the file version
            // from its file on disk through Location.
            Assembly MVFilterAssembly  = Assembly.GetExecutingAssembly();
            string asmVersion = MVFilterAssembly.GetName().Version.ToString();

            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(MVFilterAssembly.Location);   

            Console.WriteLine("Assembly = " + MVFilterAssembly.GetName().Name);
            Console.WriteLine("Software Version = " + asmVersion);
            Console.WriteLine("File Version = " + fileVersionInfo.FileVersion);
     
            Console.WriteLine("Usage: MVFilter [OPTIONS] ");
            Console.WriteLine();
            Console.WriteLine("Options:");
            p.WriteOptionDescriptions(Console.Out);

            Console.WriteLine();
            // This command list is fixed text and is not generated from FilterCommand.
            Console.WriteLine("Commands: Command Line, Socket");
            Console.WriteLine("  A, Abort");
            Console.WriteLine("  P, Pause");
            Console.WriteLine("  R, Resume");
            Console.WriteLine("  H, Refresh");
            Console.WriteLine("  S, GetStatus");
        }
    }
}
