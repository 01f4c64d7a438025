/*
 * Runs a command-driven slicing host. It parses and checks the command-line options, builds a
 * Slicer from a JSON configuration, and then loops: each pass reads at most one command from a
 * socket command channel and, while running, advances the slicer by one ProcessNewData step. Main,
 * the validators and the command handlers share static state. IsValidRunMode sets runMode as a
 * side effect, so it must run before the loop. Refresh replaces _theDilSlicer through
 * InitializeSlicer. The socket is shut down in a finally block on every exit from the loop,
 * including returns from inside it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using MELSADEX;
using Mono.Options;
using Newtonsoft.Json;
using BRIRIREX.Logger;
using BRIRIREX.Stream;
using SocketComm;

namespace DilSlicer
{
    class Program
    {
        // Main logger of the system
        private static InfoLogger _errorLogger;

        /// <summary>
        /// Gates all slicing: the slicer is advanced only while this is running. Pause and Resume
        /// toggle it, and Abort ends the loop.
        /// </summary>
        static SlicerStatus status = SlicerStatus.starting_up;
        /// <summary>
        /// Reported by GetStatus. Pause sets it to paused, but Resume does not reset it; the next
        /// running pass overwrites it with lagging, tracking or complete.
        /// </summary>
        static PipeLineStatus pipeLineStatus = PipeLineStatus.starting_up;
        /// <summary>
        /// Assigned only by IsValidRunMode from the mode option, so it keeps oneshot if validation
        /// never reaches that call.
        /// </summary>
        static RunMode runMode = RunMode.oneshot;
        /// <summary>
        /// Replaced on every successful InitializeSlicer, so a Refresh discards all earlier slicing
        /// state.
        /// </summary>
        static Slicer _theDilSlicer;
        static void Main(string[] args)
        {
            bool showHelp = false;
            string configFile = "DilSlicer.cfg";
            string inputFile = "DilSlicer.in.sjson";
            string outputFile = "DilSlicer.out.dat";
            // Both of these default to empty, and the validators reject empty names, so startup
            // fails unless both -e and -d are given.
            string errorLogFile = "";
            string commandDump = "";
            int port = 32001;
            string mode = "one-shot";
            string pipeId = "";
            bool showPrompt = true;

            // A non-integer port value makes Parse throw OptionException, which is caught below.
            // The trailing true marks pipeId and noPrompt as hidden, so help output omits them.
            OptionSet p = new OptionSet()
            {
                {"?|help|h", "displays help text",
                  v => showHelp = v != null},
                {"p=|port=", "the startup port for command communications",
                  (int v) => port = v},
                {"c=|cfg=|config=|config-file=", "location of .cfg read at startup",
                  v => configFile = v},
                {"i=|in=|input=", "location and name of input file",
                  v => inputFile = v},
                {"o=|out=|output=", "location and name of output file",
                  v => outputFile = v},
                {"d=|cmdDmp=|command-dump=", "save all commands and response strings to file",
                  v => commandDump = v},
                {"m=|mode=", "'one-shot' or 'continuous' mode",
                  v => mode = v},
                {"e=|errorLog=", "the error logfile path",
                  v => errorLogFile = v},
                {"pipeId=", "",
                  v => pipeId = v, true},
                {"noPrompt", "",
                  v => showPrompt = false, true},

            };

            try
            {
                p.Parse(args);
                if (showHelp)
                {
                    ShowHelp(p);
                    return;
                }

                // Output paths are made absolute before the uniqueness check, so "out.dat" and
                // "./out.dat" compare as equal there.
                if (outputFile != "")
                {
                    outputFile = Path.GetFullPath(outputFile);
                }

                if (errorLogFile != "")
                {
                    errorLogFile = Path.GetFullPath(errorLogFile);
                }

                if (commandDump != "")
                {
                    commandDump = Path.GetFullPath(commandDump);
                }

                // Every check runs even after one fails, so all problems are printed in one pass.
                // The mode check also sets runMode.
                bool valid = true;
                if (!IsValidPort(port)) valid = false;
                if (!IsValidInputFile(inputFile)) valid = false;
                if (!IsValidOutputFile(outputFile)) valid = false;
                if (!IsValidConfigFile(configFile)) valid = false;
                if (!IsValidErrorLogFile(errorLogFile)) valid = false;
                if (!IsValidCommandDumpFile(commandDump)) valid = false;
                if (!IsValidRunMode(mode)) valid = false;

                // AreOutfilesUnique removes entries from its list, so it is given this throwaway
                // list rather than anything used later.
                List<string> outfiles = new List<string>() { outputFile, errorLogFile, commandDump };
                if (!AreOutfilesUnique(outfiles)) valid = false;

                if (!valid)
                {
                    // Pause for a bit to show errors
                    System.Threading.Thread.Sleep(2000);
                    return;
                }

            }
            catch (OptionException e)
            {
                Console.Write("DilSlicer: ");
                Console.Write(e.Message);
                Console.WriteLine("Try 'DilSlicer --help' for more information.");
                return;
            }

            TimestampProvider timestampProvider;
            try
            {
                // The logger needs this provider, so a failure here can only be reported on the
                // console.
                timestampProvider = new TimestampProvider();
            }
            catch (Exception e)
            {
                Console.WriteLine("Unable To create TimestampProvider object.");
                Console.WriteLine(e.Message);
                return;
            }

            _errorLogger = new InfoLogger(timestampProvider, new OutfileStreamProvider(errorLogFile), true);
            // InitializeSlicer logs its own errors, so a false result just ends the program.
            if (!InitializeSlicer(configFile, inputFile, outputFile))
            {
                return;
            }

            // setup command channel to network port
            var comm = new CommandChannel(new SocketComm.Listener(new NetworkListener(port),showPrompt), new OutfileStreamProvider(commandDump), _errorLogger);

            try
            {
            // Status becomes running only once the command channel exists, which lets the first
            // loop pass start slicing.
            status = SlicerStatus.running;
            // When a parent process passes an anonymous pipe handle, one line is sent to signal
            // readiness before any command or data is handled. A pipe error ends the program; the
            // finally block still shuts the socket.
            if (pipeId != "")
            {
                using (var pipeClient = new AnonymousPipeClientStream(PipeDirection.Out, pipeId))
                {
                    try
                    {
                        using (StreamWriter sw = new StreamWriter(pipeClient))
                        {
                            sw.AutoFlush = true;
                            sw.WriteLine("Startup Complete");
                            // Blocks until the reading end has taken the message, so the parent
                            // sees startup complete before slicing begins.
                            pipeClient.WaitForPipeDrain();
                        }
                    }
                    catch (IOException e)
                    {
                        _errorLogger.LogData($"CLient sync Error: {e.Message}");
                        _errorLogger.Write();
                        return;
                    }
                }
            }
            //////////////////////////////////////
            // main loop
            bool isDoneProcessing = false;
            // Each pass first handles at most one command and then, if running, performs one
            // slicing step.
            while (!isDoneProcessing)
            {
                string key = "";
                // The key output is not used here; a None result skips straight to the processing
                // step.
                var command = comm.GetCommand(out key);

                if (command != DilCommand.None)
                {
                    string response = "";
                    switch (command)
                    {
                        // Ends the loop only after the response below is sent.
                        case DilCommand.Abort:
                            Console.WriteLine("\nDilSlicer: Abort");
                            status = SlicerStatus.aborting;
                            response = "Aborting";
                            isDoneProcessing = true;
                            break;
                        // Only status blocks processing; the pipeline status is set so GetStatus
                        // reports paused.
                        case DilCommand.Pause:
                            Console.WriteLine("\nDilSlicer: Pause");
                            status = SlicerStatus.paused;
                            response = "Paused";
                            pipeLineStatus = PipeLineStatus.paused;
                            break;
                        case DilCommand.Resume:
                            Console.WriteLine("\nDilSlicer: Resume");
                            status = SlicerStatus.running;
                            response = "Resume";
                            break;
                        // Builds the reply JSON by hand, for example {"last_timestamp" : 12345,
                        // "pipeline_status" : "tracking"}, with the timestamp inserted unquoted.
                        case DilCommand.GetStatus:
                            //emulate capture format
                            var t = timestampProvider.GetTime();
                            response = $"{{\"last_timestamp\" : {t}, \"pipeline_status\" : \"{pipeLineStatus.ToString()}\"}}";
                            Console.WriteLine($"\nDilSlicer: Status = {response}");
                            break;
                        // Refresh is not limited to continuous mode. It deletes the output file
                        // and rebuilds the slicer from the config and input, so slicing starts
                        // again from scratch. If Delete or a reader or writer constructor throws,
                        // the error is logged and the previous slicer stays in use.
                        case DilCommand.Refresh:
                            //continuous
                            Console.WriteLine("\nDilSlicer: Refresh");
                            response = "Refresh";
                            try
                            {
                                File.Delete(outputFile);
                                if (!InitializeSlicer(configFile, inputFile, outputFile))
                                {
                                    _errorLogger.LogData("Error refreshing Slicer Widget. Exiting...");
                                    _errorLogger.Write();
                                    // A false result means the config or Slicer could not be
                                    // built, so there is no valid slicer to keep running; this
                                    // return still passes through the finally block.
                                    return;
                                }
                            }
                            catch (Exception e)
                            {
                                // LogData alone does not flush, so this message reaches the log at
                                // a later Write call, which happens only in a running pass.
                                var m = "Unable to perform file refresh: " + e.Message;
                                Console.WriteLine(m);
                                _errorLogger.LogData(m);
                            }
                            break;
                        default:
                            response = "Unknown command";
                            break;
                    }

                    // Every command other than None gets exactly one response, including
                    // unrecognised ones.
                    comm.SendResponse(response);

                    // For fast broadcasting of abort, sleep
                    if (status == SlicerStatus.aborting)
                    {
                        Thread.Sleep(500);
                    }
                }

                // While paused or aborting, nothing is sliced and the logger is not flushed.
                if (status == SlicerStatus.running)
                {
                    // Write any logging events before continuing, if we're not going to write anything
                    _errorLogger.Write();

                    // Continuous mode never finishes by itself; only Abort ends the loop.
                    if (runMode == RunMode.continuous)
                    {
                        // Ensure that the input file exists before processing attempting to read
                        if (File.Exists(inputFile))
                        {
                            // A true result means new data was sliced (lagging). A false result
                            // means nothing new arrived yet (tracking).
                            if (_theDilSlicer.ProcessNewData())
                            {
                                pipeLineStatus = PipeLineStatus.lagging;
                            }
                            else
                            {
                                pipeLineStatus = PipeLineStatus.tracking;
                                // very tight loop, so pause
                                Thread.Sleep(50);
                            }
                        }
                        else
                        {
                            // Waits for the input file to appear, then skips the trailing Write
                            // because this pass logged nothing new.
                            Thread.Sleep(50);
                            continue;
                        }
                    }
                    else
                    {
                        // Ensure that the input file exists before processing attempting to read
                        if (File.Exists(inputFile))
                        {
                            // In one-shot mode a false result means no new data, which is taken as
                            // the end of input. For example, a pass that slices data leaves the
                            // status lagging; the next pass returns false, flushes the remaining
                            // lines, sets complete and stops.
                            var complete = !_theDilSlicer.ProcessNewData();
                            isDoneProcessing = complete;
                            if (complete)
                            {
                                _theDilSlicer.FlushRemainingLinesForOneShot();
                            }
                            pipeLineStatus = complete ? PipeLineStatus.complete : PipeLineStatus.lagging;
                        }
                        else
                        {
                            // A missing input file in one-shot mode ends the run at once as
                            // complete, without slicing anything.
                            pipeLineStatus = PipeLineStatus.complete;
                            isDoneProcessing = true;
                        }
                    }

                    // Write any logging events before continuing
                    _errorLogger.Write();

                }

            }

            }
            catch (Exception e)
            {
                // Any unexpected exception inside the loop ends the program after it is logged.
                _errorLogger.LogData($"Unknown error forcing shut down: {e.Message}");
                _errorLogger.Write();
            }
            finally
            {
                // Runs on normal completion, Abort, the early returns and exceptions alike.
                comm.SocketShutdown();
            }
        }

        /// <summary>
        /// Builds a fresh reader, writer and Slicer, storing the Slicer only after its constructor
        /// succeeds. It returns false after logging if the config cannot be read or parsed or the
        /// Slicer cannot be built. Exceptions from the reader or writer constructors are not caught
        /// here and reach the caller.
        /// </summary>
        private static bool InitializeSlicer(string configFile, string inputFile, string outputFile)
        {
            Configuration configuration;
            try
            {
                configuration = ParseConfigFile(configFile);
            }
            catch (Exception e)
            {
                _errorLogger.LogData("Error parsing the configuration file: " + e.Message);
                _errorLogger.Write();
                return false;
            }

            InputFileReader inputFileReader = new InputFileReader(inputFile, long.MaxValue);

            // Slicer file writer binds to output file, so create one here
            var rowWriter = new FileWriter(outputFile);
            var outputFileWriter = new OutputFileWriter(rowWriter);

            try
            {
                _theDilSlicer = new Slicer(inputFileReader, outputFileWriter, configuration, _errorLogger);
            }
            catch (Exception e)
            {
                _errorLogger.LogData("Error creating the slicer: " + e.Message);
                _errorLogger.Write();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the whole file and deserializes it with Json.NET. A read failure propagates
        /// unchanged, while a deserialization error is rethrown as InvalidDataException. Missing
        /// scan bounds are then filled so later range comparisons need no null checks.
        /// </summary>
        private static Configuration ParseConfigFile(string configFile)
        {
            StreamReader streamReader = new StreamReader(configFile);
            string rb = streamReader.ReadToEnd();
            streamReader.Close();

            Configuration configuration = new Configuration();

            try
            {
                configuration = JsonConvert.DeserializeObject<Configuration>(rb);
            }
            catch (Exception e)
            {
                // The wrapped message keeps the parser's text, so InitializeSlicer's log line
                // shows the cause.
                throw new InvalidDataException("Error Deserializing Configuration File: " + e.Message);
            }

            // Sets the ScanStart and ScanEnd if null
            foreach (Scan scan in configuration.ScanList)
            {
                if (scan.ScanStart == null)
                {
                    // An open start becomes the lowest double; for example, a scan with only
                    // ScanEnd 10 covers everything up to 10.
                    scan.ScanStart = double.MinValue;
                }
                if (scan.ScanEnd == null)
                {
                    // An open end becomes the highest double, so a scan with only ScanStart 10
                    // covers everything from 10 upward.
                    scan.ScanEnd = double.MaxValue;
                }
            }
            return configuration;
        }


        /// <summary>
        /// Accepts 1024 through 65535. For example, 80 is rejected and the default 32001 passes.
        /// </summary>
        private static bool IsValidPort(int port)
        {
            if (port < 1024)
            {
                Console.WriteLine("DilSlicer: Ports under 1024 are reserved for system services.");
                return false;
            }

            if (port > 65535)
            {
                Console.WriteLine("DilSlicer: Invalid port. Port number must be less than 65536.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only requires the directory to exist, because the input file may appear later; the main
        /// loop waits for it.
        /// </summary>
        private static bool IsValidInputFile(string inputFile)
        {
            return IsValidFilePath(inputFile, "input");
        }

        private static bool IsValidOutputFile(string outputFile)
        {
            return IsValidFilePath(outputFile, "output");
        }

        /// <summary>
        /// Unlike the input and output paths, the configuration file itself must already exist.
        /// </summary>
        private static bool IsValidConfigFile(string configFile)
        {
            if (!IsValidFilePath(configFile, "configuration")) return false;

            if (!File.Exists(configFile))
            {
                Console.WriteLine("DilSlicer: Invalid Configuration File. File \"" + configFile + "\" does not exist.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// An empty name is rejected outright, because the logger must have a file to write to.
        /// </summary>
        private static bool IsValidErrorLogFile(string errorLogFile)
        {
            if (errorLogFile == "")
            {
                Console.WriteLine("DilSlicer: Invalid Error Log File. Filename must be specified.");
                return false;
            }
            if (!IsValidFilePath(errorLogFile, "error log")) return false;
            return true;
        }

        /// <summary>
        /// An empty name is rejected outright, so a command dump file is always required.
        /// </summary>
        private static bool IsValidCommandDumpFile(string commandDump)
        {
            if (commandDump == "")
            {
                Console.WriteLine("DilSlicer: Invalid Command Dump File. Filename must be specified.");
                return false;
            }
            if (!IsValidFilePath(commandDump, "command dump")) return false;
            return true;
        }

        /// <summary>
        /// Resolves the full path, takes its directory and requires that directory to exist; the
        /// file itself need not exist. For example, "logs/err.txt" fails when there is no logs
        /// folder under the current directory. Path exceptions are turned into console messages and
        /// a false result.
        /// </summary>
        private static bool IsValidFilePath(string testPath, string pathDesignator)
        {
            string directoryPath = "";
            try
            {
                directoryPath = Path.GetDirectoryName(Path.GetFullPath(testPath));
            }
            catch (ArgumentException)
            {
                Console.WriteLine("DilSlicer: The " + pathDesignator + " path \"" + testPath + "\" is malformed!");
                return false;
            }
            catch (PathTooLongException)
            {
                Console.WriteLine("DilSlicer: The " + pathDesignator + " path is too long.");
                return false;
            }
            catch (Exception)
            {
                Console.WriteLine("DilSlicer: Unable to find " + pathDesignator + " path \"" + testPath + "\".");
                return false;
            }

            string fileName = "";
            try
            {
                // The file name is only checked for an exception here; its value is not used
                // afterwards.
                fileName = Path.GetFileName(testPath);
            }
            catch (ArgumentException)
            {
                Console.WriteLine("DilSlicer: The " + pathDesignator + " file name \"" + fileName + "\"is malformed!");
                return false;
            }
            catch (Exception)
            {
                Console.WriteLine("DilSlicer: Unable to find " + pathDesignator + " file name \"" + fileName + "\".");
                return false;
            }

            if (!Directory.Exists(directoryPath))
            {
                Console.WriteLine("DilSlicer: The " + pathDesignator + " file path \"" + directoryPath + "\" doesn't exist!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Matches case-insensitively, so "Continuous" is accepted, and records the chosen mode in
        /// runMode as a side effect.
        /// </summary>
        private static bool IsValidRunMode(string mode)
        {
            bool valid = false;
            switch (mode.ToLower())
            {
                case "one-shot":
                    runMode = RunMode.oneshot;
                    valid = true;
                    break;
                case "continuous":
                    runMode = RunMode.continuous;
                    valid = true;
                    break;
                default:
                    valid = false;
                    break;
            }

            if (!valid)
            {
                Console.WriteLine("DilSlicer: Invalid mode argument: '{0}'.", mode);
            }

            return valid;
        }

        /// <summary>
        /// Removes empty names, then repeatedly takes the first name and compares it with the rest
        /// by exact, case-sensitive string equality. For example, ["a", "", "a"] becomes ["a",
        /// "a"], then "a" is taken and matches, so the result is false. It stops at the first
        /// duplicate found.
        /// </summary>
        private static bool AreOutfilesUnique (List<string> filenames)
        {
            bool unique = true;

            // trim empty strings first
            int n = filenames.Count;
            int i = 0;
            while (i < n)
            {
                while (i < n && filenames[i] == "")
                {
                    filenames.RemoveAt(i);
                    n--;
                }
                i++;
            }


            while (unique && filenames.Count > 1)
            {
                string n_str = filenames[0];
                filenames.RemoveAt(0);
                foreach (var item in filenames)
                {
                    if (item == n_str)
                    {
                        unique = false;
                        Console.WriteLine("Dilcapture: Duplicate outpute file names are not permitted!");
                        break;
                    }
                }
            }

            return unique;
        }

        /// <summary>
        /// Prints the assembly name and versions, then the option list from Mono.Options (hidden
        /// options are left out), then the single-letter command names.
        /// </summary>
        static void ShowHelp(OptionSet p)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            var Version = asm.GetName().Version.ToString();
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(asm.Location);
            Console.WriteLine("Assembly = " + asm.GetName().Name);
            Console.WriteLine("Software Version = " + Version);
            Console.WriteLine("File Version = " + versionInfo.FileVersion);

            Console.WriteLine("Usage: DilSlicer [OPTIONS] ");
            Console.WriteLine();
            Console.WriteLine("Options:");
            p.WriteOptionDescriptions(Console.Out);
            Console.WriteLine();
            Console.WriteLine("Commands: Command Line, Socket");
            Console.WriteLine("  A, Abort");
            Console.WriteLine("  P, Pause");
            Console.WriteLine("  R, Resume");
            Console.WriteLine("  H, Refresh");
            Console.WriteLine("  S, GetStatus");
        }
    }
}
