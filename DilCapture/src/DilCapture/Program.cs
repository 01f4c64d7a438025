/*
 * Parses and validates the command line, builds the CAN bus, loggers, instrument and collector,
 * then runs a loop that takes one command per pass and, while running, reads data and flushes the
 * JSON log. All file paths are made absolute before validation so that collision checks compare
 * real locations. Any failed check prints its own message and the program exits after a pause.
 * Commands come through a CommandChannel, which gets a TCP listener only when a port is given. The
 * shared status field decides whether a pass collects data, and the finally block shuts the socket
 * and disposes the bus once the loop ends.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Diagnostics;
using System.Net.Sockets;
using Newtonsoft.Json;
using BRIRIREX.CANBus;
using BRIRIREX.Logger;
using BRIRIREX.Stream;
using Mono.Options;
using SocketComm;
using DilCapture.Interfaces;
using QDInstrumentBase = QuantumDesign.QDInstrument.QDInstrumentBase;

namespace DilCapture
{
    /// <summary>
    /// A host application to capture instrument and Dilatometer values asynchronously from
    /// strumming the Dilatometer data using <see cref="LoggedItemBase"/> derivatives.
    /// Dilatometer CANOpen pdo data is collected in the background.  The CANOpen asynchronous
    /// requests are monitored as they occur.  These trigger reads of the latest collected data
    /// along with the output of a timestamp. Data is then written to a "SJSON" output file.
    /// SJSON files are simplified JSON, which aren't terminated or comma seperated, and
    /// which use newlines as <see cref="JsonLogger"/> entry seperaters.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Capture state shared by the command switch and the collection loop. It holds its default
        /// starting_up until it is set to running just before the pipe handshake, and GetStatus
        /// reports it.
        /// </summary>
        static CaptureStatus status;

        /// <summary>
        /// Program entrypoint.
        /// Sets up and configures instrument interface, Dilatometer interface, logging, 
        /// and event driven polling based on data changes and timing.  Listens for 
        /// command line and TCP input to start and stop dataflow, and enquire on 
        /// the status of the logging operation.  
        /// </summary>
        /// <param name="args"></param>
        static void Main(string[] args)
        {
            // Defaults apply when an option is absent. The error log and command dump default to
            // empty, which validation rejects, so both must be given on the command line.
            bool show_help = false;
            string configFile = "DilCapture.cfg";
            string outputFile = "DilCapture.sjson";
            string errorLogFile = "";
            string commandDump = "";
            string debugLogFile = "";
            // The port only matters when portSelected is set, because the port is validated and
            // the listener is created only in that case.
            int port = 32000;
            string platformStr = "dynacool";
            // Starting at 0 means the first running pass flushes the JSON log as soon as bus time
            // exceeds 1.
            double debugTime = 0; //Timekeeping variable for periodic data writes.
            string pipeId = "";
            bool showPrompt = true;
            bool portSelected = false;
            // In Mono.Options prototypes, names are separated by '|' and a trailing '=' marks a
            // required value. The typed (int i) handler makes Parse throw OptionException for a
            // non-integer port. Entries ending in true are hidden from the help text.
            var p = new OptionSet() {
                { "?|help|h",  "displays help text", v => show_help = v != null },
                { "p=|port=", "the startup port for command communications", (int i) => {port = i; portSelected = true; } },
                { "c=|config-file=",  "the location of .cfg read at startup", v => configFile = v },
                { "o=|output=", "the output file path and name", v => outputFile = v },
                { "d=|command-dump=", "save all commands and response strings to file", v=> commandDump = v},
                { "pl=|platform=", "select platform for MultiVu data read", v=> platformStr = v},
                { "e=|errorLog=", "the error logfile path path", v=> errorLogFile = v},
                { "pipeId=", "", v=> pipeId = v, true }, //Hidden option added for parent client interface.
                { "noPrompt", "", v=> showPrompt = false, true }, //Hidden Flag for silencing prompt, when run script interface.
                { "debug=", "", v=> debugLogFile = v, true}, //Hidden debug log path capture argument
            };
            try 
            { 
                // Runs the matching handlers in argument order; arguments that match no option are
                // returned by Parse and ignored here.
                p.Parse(args);

                // Help exits before any path conversion or validation, so it works even without
                // the required log paths.
                if(show_help)
                {
                    ShowHelp(p);
                    return;
                }

                //Convert any relative path arguments into full paths for use
                //in error reports and file naming collision tests.
                if(outputFile != "") outputFile = Path.GetFullPath(outputFile);
                // Empty strings are left as they are, because GetFullPath throws on an empty path.
                // Empty means an optional file is not used, while a required one fails validation
                // below.
                if (errorLogFile != "") errorLogFile = Path.GetFullPath(errorLogFile);
                if (debugLogFile != "") debugLogFile = Path.GetFullPath(debugLogFile);
                if (commandDump != "") commandDump = Path.GetFullPath(commandDump);

                //Collect validation tests into a list of returned booleans.
                var OKFlag = true;
                // Every check runs even after one fails, so each invalid option prints its own
                // message in a single launch.
                if (portSelected && !IsValidPort(port)) OKFlag = false;
                if (!IsValidOutputFile(outputFile)) OKFlag = false;
                if (!IsValidConfigFile(configFile)) OKFlag = false;
                if (!IsValidErrorLogFile(errorLogFile)) OKFlag = false;
                if (!IsValidDebugLogFile(debugLogFile)) OKFlag = false;
                if (!IsValidCommandDumpFile(commandDump)) OKFlag = false;
                if (!IsValidPlatform(platformStr)) OKFlag = false;

                //Output collision tests.
                var filenames = new List<string> {outputFile, errorLogFile, 
                                                    debugLogFile, commandDump};
                // This runs after path conversion, so 'out.sjson' and '.\out.sjson' resolve to the
                // same full path and are caught as duplicates; empty entries are ignored.
                if (!AreOutfilesUnique(filenames)) OKFlag = false;

                if (!OKFlag)
                {
                    //Add PAUSE so that message is seen before system macro closes shell window
                    System.Threading.Thread.Sleep(2000);
                    return;
                } 
            }
            catch (OptionException e) { 
                // Parse raises this, for example when --port is not an integer or a required value
                // is missing. A usage hint is printed and the program exits before anything is
                // created.
                Console.Write("DilCapture: ");
                Console.WriteLine(e.Message);
                Console.WriteLine("Try `DilCapture --help' for more information.");
                return;
            }

            {
                // The bus is created first because both InfoLoggers take it as a constructor
                // argument and are then attached back to it as its error and debug logs.
                CANBus theBus;

                try //CANBus init.
                {
                    theBus = new CANBus();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Unable To create CANBus object.");
                    Console.WriteLine(e.Message);
                    return;
                }

                var errorLogger = new InfoLogger(theBus, new OutfileStreamProvider(errorLogFile), true, true);
                theBus.ErrorLog = errorLogger;
                var debugLogger = new InfoLogger(theBus, new OutfileStreamProvider(debugLogFile), false, false);
                theBus.DebugLog = debugLogger;
                var theLogger = new JsonLogger(new OutfileStreamProvider(outputFile), errorLogger);

                IInstrument theInstrument = null;
                // Matched case-insensitively. Validation has already limited platformStr to the
                // five accepted names, and 'none' selects a SimInstrument in place of a
                // QDInstrument.
                switch (platformStr.ToLower())
                {
                    case "":
                    case "dynacool":
                        theInstrument = new QDInstrument(QDInstrumentBase.QDInstrumentType.DynaCool);
                        break;
                    case "ppms":
                        theInstrument = new QDInstrument(QDInstrumentBase.QDInstrumentType.PPMS);
                        break;
                    case "mpms3":
                        theInstrument = new QDInstrument(QDInstrumentBase.QDInstrumentType.DynaCool);
                        break;
                    case "versalab":
                        theInstrument = new QDInstrument(QDInstrumentBase.QDInstrumentType.DynaCool);
                        break;
                    case "none":
                        theInstrument = new SimInstrument();
                        break;
                    default:
                        theInstrument = new SimInstrument();
                        Console.WriteLine("Invalid platform selection. Platform data will not be logged.");
                        break;
                }

                // The collector ties the JSON logger, bus and instrument together; the loop below
                // calls its Read once per running pass.
                var datacollector = new Collector(theLogger, theBus, theInstrument, 
                                                            errorLogger, debugLogger);

                Listener theSough_listener;
                CommandChannel theComChannel;
                try
                {
                    // Without --port, no Listener is created and null is passed to the command
                    // channel.
                    theSough_listener = portSelected?
                                                    new Listener(new NetworkListener(port),
                                                                    showPrompt) : null;
                    theComChannel = new CommandChannel(theSough_listener,
                              new OutfileStreamProvider(commandDump), errorLogger);
                }
                catch (SocketException e)
                {
                    // A SocketException while opening the listener or the channel is logged and
                    // flushed to the error log before the program exits.
                    errorLogger.LogData(e.ToString());
                    errorLogger.Write();
                    return;
                }

                try
                {
                    // Set before the pipe handshake so that capture is running from the first loop
                    // pass.
                    status = CaptureStatus.running;

                    if (pipeId != "") //Hackery nesseccitated by old interface where instance is spawned by LabVIEW.
                    {
                        // Opens the write end of the anonymous pipe named by the --pipeId handle
                        // and sends one line so the parent knows startup has finished.
                        // WaitForPipeDrain blocks until the parent has read it.
                        using (var ss = new AnonymousPipeClientStream(PipeDirection.Out, pipeId))
                        {
                            try
                            {
                                using (var sw = new StreamWriter(ss))
                                {
                                    sw.AutoFlush = true;
                                    sw.WriteLine("Startup Complete");
                                    ss.WaitForPipeDrain();
                                }
                            }
                            catch (IOException e)
                            {
                                // A failed handshake is logged and the method returns, which still
                                // runs the finally block that shuts the socket and disposes the
                                // bus.
                                errorLogger.LogData("CLient sync Error: " + e.Message);
                                errorLogger.Write();
                                return;
                            }
                        }
                    }

                    var sentAbort = false;
                    // Each pass handles at most one command, then collects data if running. Error
                    // and debug output are flushed on every pass whatever the status.
                    while (!sentAbort)
                    {
                        var portalString = "";
                        // portalString carries the command's text payload; only AddData uses it
                        // below.
                        var cmdResult = theComChannel.GetCommand(out portalString);
                        if (cmdResult != DilCommand.None) //Radio silence, so skip some work.
                        {
                            // Stays empty for AddData, so an empty response is still sent for that
                            // command.
                            var response = "";
                            switch (cmdResult)
                            {
                                case DilCommand.Abort:
                                    response = "Aborting";
                                    // The loop ends only after this pass. The response is still
                                    // sent and, if capture is running, one last collection happens
                                    // before the finally block.
                                    sentAbort = true;
                                    break;
                                case DilCommand.Pause:
                                    response = "Paused";
                                    status = CaptureStatus.paused;
                                    break;
                                case DilCommand.Resume:
                                    response = "Resumed";
                                    status = CaptureStatus.running;
                                    break;
                                case DilCommand.GetStatus:
                                    // Example reply: {"last_timestamp" : 1234.5,
                                    // "acquisition_status" : "paused" }. The time is formatted
                                    // with the invariant culture, so the decimal separator is
                                    // always '.'.
                                    var time = theBus.GetTime();
                                    response = $"{{\"last_timestamp\" : {time.ToString(CultureInfo.InvariantCulture)}, " +
                                        $"\"acquisition_status\" : \"{status.ToString()}\" }}";
                                    break;
                                case DilCommand.AddData:
                                    // Once ValidateJson accepts the payload, its first and last
                                    // characters (the braces of an object) are stripped and its
                                    // members are placed after a time field. So {"a":1} at bus
                                    // time 12.5 is recorded as {"time" : 12.5, "a":1 }.
                                    if (theLogger.ValidateJson(portalString))
                                    {
                                        var logEntryTime = theBus.GetTime();
                                        theLogger.RecordData($"{{\"time\" : {logEntryTime.ToString(CultureInfo.InvariantCulture)}," +
                                            $" {portalString.Substring(1, portalString.Length - 2)} }}");
                                    } 
                                    else
                                    {
                                        // An invalid payload is only logged: nothing is recorded
                                        // and the reply is empty.
                                        errorLogger.LogData($"AddData string \"{portalString}\"" +
                                            " is improperly formatted.");
                                    }
                                    break;
                                default:
                                    response = "Unknown command";
                                    break;
                            }
                            theComChannel.SendResponse(response);
                        }
                        // While paused, commands are still served and the error and debug logs
                        // still flushed, but no data is read and the JSON log is not written.
                        if (status == CaptureStatus.running)
                        {
                            datacollector.Read();

                            var currentTime = theBus.GetTime();
                            // Flushes recorded JSON entries only after bus time has moved more
                            // than 1 past the last flush, so entries can be recorded on every pass
                            // while file writes are batched.
                            if(currentTime - debugTime > 1)
                            {
                                theLogger.WriteData();
                                debugTime = currentTime;
                            }
                        }
                        errorLogger.Write();
                        debugLogger.Write(); //No effect if debug log is set to size 0
                    }
                }
                finally
                {
                    // Runs on Abort, on the pipe-handshake return and on any exception thrown
                    // inside the loop.
                    theComChannel.SocketShutdown();
                    theBus.Dispose();
                }
            }
        }

        /// <summary>
        /// Accepts ports from 1024 to 65535 inclusive that no local TCP listener holds. For
        /// example, 80 fails the reserved check and 70000 the range check; the in-use probe runs
        /// only for ports within range.
        /// </summary>
        private static bool IsValidPort(int port)
        {
            if(port < 1024) 
            {
                Console.WriteLine("Dilcapture: Ports under 1024 are reserved for system services.");
                return false;
            }
            if(port > 65535) //Maximum portnumber
            {
                Console.WriteLine("Dilcapture: Invalid port. Port number must be less than 65536.");
                return false;
            }
            if(IsPortInUse(port))
            {
                Console.WriteLine("Dilcapture: Requested port is already in use.");
                return false;
            }

            return true;
        }

        private static bool IsValidOutputFile(string outputFile)
        {
            return IsValidFilePath(outputFile, "output");
        }
        private static bool IsValidConfigFile(string configFile)
        {
            return true;
        }
        /// <summary>
        /// Unlike the debug log, an empty error log path is rejected.
        /// </summary>
        private static bool IsValidErrorLogFile(string errorLogFile)
        {
            if(errorLogFile == "")
            {
                Console.WriteLine("Dilcapture: Invalid Error Log File. Filename must be specified.");
                return false;
            }

            if (!IsValidFilePath(errorLogFile, "error log"))
                return false;

            return true;
        }
        /// <summary>
        /// An empty debug path is accepted and skips the path test.
        /// </summary>
        private static bool IsValidDebugLogFile(string debugLogFile)
        {
            return (debugLogFile == "") || IsValidFilePath(debugLogFile, "debug log");
        }
        /// <summary>
        /// Mandatory, like the error log: an empty path fails before the path test.
        /// </summary>
        private static bool IsValidCommandDumpFile(string commandDump)
        {
            if(commandDump == "")
            {
                Console.WriteLine("Dilcapture: Invalid Command Dump File. Filename must be specified.");
                return false;
            }

            if (!IsValidFilePath(commandDump, "command dump")) 
                return false;

            return true;
        }

        /// <summary>
        /// Tests terms of a filepath using the System.IO.Path methods. Confirms the folder
        /// path for a given file name argument exists.
        /// </summary>
        /// <param name="testPath"></param>
        /// <param name="pathDesignator"></param>
        /// <returns></returns>
        private static bool IsValidFilePath(string testPath, string pathDesignator)
        {
            // GetFullPath resolves relative paths against the current directory, so logs\out.sjson
            // run from C:\run gives the folder C:\run\logs. Only that folder must exist; the file
            // itself may or may not.
            string fullFolderPath = "";
            try
            {
                //If the parameter resulted in a valid folder path, confirm it exists.
                fullFolderPath = Path.GetDirectoryName(Path.GetFullPath(testPath));
            }
            catch (ArgumentException)
            {
                // An empty path makes GetFullPath throw ArgumentException and lands here.
                Console.WriteLine("Dilcapture: The " + pathDesignator + " path \"" +
                    testPath + "\" is malformed!");
                return false;
            }
            catch (PathTooLongException)
            {
                Console.WriteLine("Dilcapture: The " + pathDesignator + " path is too long.");
                return false;
            }
            catch (Exception)
            {
                // Any other exception while resolving the path is reported as not found.
                Console.WriteLine("Dilcapture: Unable to find " + pathDesignator + " path \"" +
                    testPath + "\".");
                return false;
            }

            string fileName = "";
            try
            {
                fileName = Path.GetFileName(testPath);
            }
            catch (ArgumentException)
            {
                Console.WriteLine("Dilcapture: The " + pathDesignator + " file name \"" +
                    fileName + "\"is malformed!");
                return false;
            }
            catch (Exception)
            {
                Console.WriteLine("Dilcapture: Unable to find " + pathDesignator + " file name \"" +
                    fileName + "\".");
                return false;
            }

            // Only the folder is checked; a file may already exist there.
            if(!Directory.Exists(fullFolderPath))
            {
                Console.WriteLine("Dilcapture: The " + pathDesignator + " file path \"" +
                    fullFolderPath + "\" doesn't exist!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks for duplicates between out file paths in the input <c>filenames</c> list.
        /// </summary>
        /// <param name="filenames"></param>
        /// <returns></returns>
        private static bool AreOutfilesUnique(List<string> filenames)
        {
            // Consumes the list. Empty entries are removed in place, then each head entry is
            // compared with the rest and dropped, stopping at the first duplicate. For example,
            // [a, "", a] becomes [a, a] and fails, while [a, "", b] passes.
            var retVal = true;

            //Switched from foreach to for loop as items were being removed from the
            //filename list instead of just flagged as empty strings.
            int fileCount = filenames.Count;
            for (int i = 0; i < fileCount; i++)
            {
                //Clean up empty strings.
                while ((i < fileCount) && (filenames[i] == ""))
                {
                    filenames.RemoveAt(i);
                    fileCount--;
                }
            }

            // Comparison is exact string equality on the already-absolute paths.
            while (retVal && (filenames.Count > 1))
            {
                var testString = filenames[0];
                filenames.RemoveAt(0);
                foreach (var fn in filenames)
                {
                    if (fn == testString)
                    {
                        retVal = false;
                        Console.WriteLine("Dilcapture: Duplicate output file names are not permitted!");
                        break;
                    }
                }
            }

            return retVal;
        }
        private static bool IsValidPlatform(string platStr)
        {
            bool retVal = false;
            // ToLower makes the match case-insensitive, so "PPMS" passes, while an empty string is
            // rejected.
            switch(platStr.ToLower() as string)
            {
                case "ppms":
                case "versalab":
                case "mpms3":
                case "dynacool":
                case "none":
                    retVal = true;
                    break;
                default:
                    break;
            }

            if(!retVal)
            {
                Console.WriteLine("DilCapture: Invalid platform selection.");
                Console.WriteLine("Select one of: [dyncool, versalab, ppms, mpms3, none]");
            }
            return retVal;
        }

        private static bool IsPortInUse(int port)
        {
            // Only port numbers are compared, so a listener bound to any local address counts as
            // in use.
            var ipgProperties = IPGlobalProperties.GetIPGlobalProperties();
            var ipEndPoints = ipgProperties.GetActiveTcpListeners();
            var ports = ipEndPoints.Select(p => p.Port).ToList();
            // Mono lists every TCP socket as a listener, a connection closed in the last minute
            // too; its listening sockets are the connections in the Listen state.
            if (Type.GetType("Mono.Runtime") != null)
                ports = ipgProperties.GetActiveTcpConnections().Where(c => c.State == TcpState.Listen)
                    .Select(c => c.LocalEndPoint.Port).ToList();
            return ports.Contains(port);
        }

        private static void ShowHelp(OptionSet p)
        {
            // Prints the assembly name, its assembly version and the executable's file version,
            // then the options. WriteOptionDescriptions leaves out hidden ones such as --pipeId.
            var asm = Assembly.GetExecutingAssembly();
            var ver = asm.GetName().Version.ToString();
            var verInfo = FileVersionInfo.GetVersionInfo(asm.Location);

            Console.WriteLine("Assembly = " + asm.GetName().Name);
            Console.WriteLine("Software Version = " + ver);
            Console.WriteLine("File Version = " + verInfo.FileVersion);


            Console.WriteLine("Usage: DilCapture [OPTIONS] ");
            Console.WriteLine();
            Console.WriteLine("Options:");
            p.WriteOptionDescriptions(Console.Out);
            Console.WriteLine();
            Console.WriteLine("Commands: Command Line, Socket");
            Console.WriteLine("  A, Abort");
            Console.WriteLine("  P, Pause");
            Console.WriteLine("  R, Resume");
            Console.WriteLine("  G, GetStatus");
        }
    }
}
