/*
 * Parses command-line options and validates the port, paths and run mode. It then builds a
 * Transformer from a JSON config and drives it from a command loop. Each pass of the loop takes at
 * most one command from the socket CommandChannel and answers it, then processes the next input
 * chunk while running. In one-shot mode the loop stops once the transformer reports no further
 * data; in continuous mode it keeps polling the input file until Abort. Static fields hold the
 * state shared between Main and the helpers, and the error logger must exist before
 * InitializeTransformer runs, because that method reports through it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using FileIO;
using Newtonsoft.Json;
using BRIRIREX.Logger;
using Mono.Options;


namespace MELSADEX
{

    internal class Program
    {
        /// <summary>
        /// Only the running state lets the loop read data. Pause sets paused, and Resume sets
        /// running again.
        /// </summary>
        private static MELSADEXStatus status = MELSADEXStatus.starting_up;
        /// <summary>
        /// This is the value reported by GetStatus. It is set from each processing result, set to
        /// paused by Pause and set to complete when one-shot ends. Resume leaves it unchanged until
        /// the next processed chunk overwrites it.
        /// </summary>
        private static PipeLineStatus pipelineStatus = PipeLineStatus.starting_up;
        /// <summary>
        /// Each successful InitializeTransformer replaces this whole object, so Refresh starts over
        /// with a new reader, writer and registers.
        /// </summary>
        private static Transformer transformer;

        private static BRIRIREX.Logger.InfoLogger errorLogger;

        /// <summary>
        /// IsValidRunMode sets this as a side effect during validation.
        /// </summary>
        private static RunMode runMode = RunMode.OneShot;

        /// <summary>
        /// 16 * 1024 = 16384, passed to FileReader together with the input path.
        /// </summary>
        private static long dataReadChunkSize = 16 * 1024;
        

        /// <summary>
        /// Returns without processing on help, an option error, a failed validation, a failed
        /// TimestampProvider or a failed transformer setup. Otherwise it serves commands until
        /// shutdown or an exception.
        /// </summary>
        private static void Main(string[] args)
        {
            bool show_help = false;
            string configFile = "MVTransform.cfg";
            string inputFile = "MVTransform.in.dat";
            string outputFile = "MVTransform.out.dat";
            // These are empty by default, but IsValidErrorLogFile and IsValidCommandDumpFile
            // reject empty names, so the -e and -d options must be given.
            string errorLogFile = "";
            string commandDump = "";
            // Default command port. IsValidPort accepts 1024 through 65535.
            int port = 32003;
            string mode = "one-shot";
            string pipeId = "";
            bool showPrompt = true;
            // The trailing true on pipeId and noPrompt marks them hidden, so --help does not list
            // them. Because port= is typed int, a non-numeric value raises OptionException during
            // Parse.
            var p = new OptionSet
                    {
                        {"?|help|h", "displays help text", v => show_help = v != null},
                        {"p=|port=", "the startup port for command communications",
                         (int i) => port = i},
                        {"c=|config-file=", "the location of .cfg read at startup",
                         v => configFile = v},
                        {"i=|in=|input=", "location and name of input file",
                         v => inputFile = v},
                        {"o=|output=", "the output file path and name",
                         v => outputFile = v},
                        {"d=|command-dump=", "save all commands and response strings to file",
                         v => commandDump = v},
                        {"m=|mode=", "'one-shot' or 'continuous' mode",
                         v => mode = v},
                        {"e=|errorLog=", "the error logfile path path",
                         v => errorLogFile = v},
                        {"pipeId=", "", v => pipeId = v, true},
                        {"noPrompt", "", v => showPrompt = false, true}

                    };

            try
            {
                p.Parse(args);
                if (show_help)
                {
                    ShowHelp(p);
                    return;
                }

                if (outputFile != "")
                {
                    // Output, error log and command dump become absolute paths so that
                    // AreOutfilesUnique compares full paths. For example, "out.dat" and
                    // "./out.dat" resolve to the same path and are reported as duplicates. Input
                    // and config paths stay as given.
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

                // Every check below runs even after one fails, so all problems are printed. Any
                // single failure leaves indulged false.
                bool indulged = true;

                if (!IsValidPort(port))
                    indulged = false;

                if (!IsValidInputFile(inputFile))
                    indulged = false;

                if (!IsValidOutputFile(outputFile))
                    indulged = false;

                if (!IsValidConfigFile(configFile))
                    indulged = false;

                if (!IsValidErrorLogFile(errorLogFile))
                    indulged = false;

                if (!IsValidCommandDumpFile(commandDump))
                    indulged = false;

                if (!IsValidRunMode(mode))
                    indulged = false;

                // A new list is built because AreOutfilesUnique removes entries from the list it
                // receives.
                if (!AreOutfilesUnique(new List<string> {outputFile, errorLogFile, commandDump}))
                {
                    indulged = false;
                }

                if (!indulged)
                {
                    // Waits two seconds after the problems are printed, then exits.
                    Thread.Sleep(2000);
                    return;
                }
            }
            catch (OptionException e)
            {
                Console.Write("MVTransform: ");
                Console.WriteLine(e.Message);
                Console.WriteLine("Try `MVTransform --help' for more information.");
                return;
            }

            // A failure here goes to the console, because the error logger needs this provider and
            // does not exist yet.
            TimestampProvider tsProvider;
            try
            {
                tsProvider = new TimestampProvider();
            }
            catch (Exception e)
            {
                Console.WriteLine("Unable To create TimestampProvider object.");
                Console.WriteLine(e.Message);
                return;
            }
            // The logger is built before InitializeTransformer because that method writes every
            // setup failure into it.
            errorLogger = new InfoLogger(tsProvider, new BRIRIREX.Stream.OutfileStreamProvider(errorLogFile), true); 
            
            // On setup failure the logged reason is written and Main ends without opening the
            // command port.
            if (InitializeTransformer(configFile, inputFile, outputFile) == false)
                errorLogger.Write();
            else
            {
                // Constructing the Listener starts the TCP listener, so the port opens only after
                // the transformer exists. showPrompt decides whether ">" is sent to the client
                // before each read.
                CommandChannel comm = new CommandChannel(
                    new SocketComm.Listener(new SocketComm.NetworkListener(port), showPrompt),
                    new BRIRIREX.Stream.OutfileStreamProvider(commandDump), errorLogger);

                status = MELSADEXStatus.running;

                bool shutdown = false;

                // The body runs once: it leaves by break when the command loop ends, or by return
                // from the pipe error, a Refresh failure or the catch below.
                while (true)
                {
                    try
                    {
                        // The parent handshake happens only when --pipeId was given and setup
                        // succeeded. WaitForPipeDrain blocks until the parent has read "Startup
                        // Complete", and an IO error ends the program before any command is
                        // served.
                        if (pipeId != "")
                        {
                            //  After initialization send sync response to parent process
                            using (AnonymousPipeClientStream pipeClient = new AnonymousPipeClientStream(PipeDirection.Out, pipeId))
                            {
                                try
                                {
                                    using (StreamWriter sw = new StreamWriter(pipeClient))
                                    {
                                        sw.AutoFlush = true;
                                        sw.WriteLine("Startup Complete");
                                        pipeClient.WaitForPipeDrain();
                                    }
                                }
                                catch (IOException err)
                                {
                                    errorLogger.LogData("CLient sync Error: " + err.Message);
                                    errorLogger.Write();
                                    return;
                                }
                            }
                        }

                        while (!shutdown)
                        {
                            string commandName = "";
                            // GetCommand returns None when nothing is waiting, so each pass
                            // handles at most one command.
                            MELSADEXCommand command = comm.GetCommand(out commandName);
                            if (command != MELSADEXCommand.None)
                            {
                                string response = "";
                                switch (command)
                                {
                                    // Abort only sets shutdown. The rest of this pass still runs,
                                    // so a running transform can process one more chunk before the
                                    // loop test ends it.
                                    case MELSADEXCommand.Abort:
                                        response = "Aborting";
                                        shutdown = true;
                                        break;
                                    case MELSADEXCommand.Pause:
                                        response = "Paused";
                                        status = MELSADEXStatus.paused;
                                        pipelineStatus = PipeLineStatus.paused;
                                        break;
                                    case MELSADEXCommand.Resume:
                                        response = "Resumed";
                                        status = MELSADEXStatus.running;
                                        break;
                                    case MELSADEXCommand.GetStatus:
                                        // The doubled braces are format escapes, so the reply
                                        // reads, for example, {"pipeline_status" : "tracking"}.
                                        response = string.Format("{{\"pipeline_status\" : \"{0}\"}}", pipelineStatus.ToString());
                                        break;
                                    case MELSADEXCommand.Refresh:
                                        // Refresh re-reads the config, deletes the output file and
                                        // builds a new Transformer. A failure logs and exits;
                                        // success leaves the response empty.
                                        try
                                        {
                                            if (!(InitializeTransformer(configFile, inputFile, outputFile)))
                                            {
                                                errorLogger.Write();
                                                return;
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            // Rethrown to the outer catch, which logs the message
                                            // and ends the program.
                                            throw;
                                        }
                                        break;
                                    default:
                                        // An unrecognized command value reaches the outer catch
                                        // and stops the program.
                                        throw new ArgumentException("Unknown command");
                                }

                                // Every handled command gets a reply, including the empty one from
                                // Refresh.
                                comm.SendResponse(response);

                                if (shutdown == true)
                                {
                                    // After replying to Abort, waits 500 ms before the loop test
                                    // ends the loop.
                                    Thread.Sleep(500);
                                }
                            }

                            // While paused, commands are still polled each pass, but no input is
                            // read.
                            if (status == MELSADEXStatus.running)
                            {
                                if (runMode == RunMode.Continuous)
                                {
                                    // In continuous mode a missing input file is retried on the
                                    // next pass after a short wait.
                                    if (File.Exists(inputFile))
                                    {
                                        // True means more rows are waiting (lagging); false means
                                        // the transform has caught up with its input (tracking).
                                        pipelineStatus = transformer.ProcessNewDataChunk() ? (PipeLineStatus.lagging) : (PipeLineStatus.tracking);

                                        if (pipelineStatus == PipeLineStatus.tracking)
                                        {
                                            // The 50 ms wait happens only while caught up, short
                                            // enough to answer the server within its 300 ms.
                                            Thread.Sleep(50);
                                        }
                                    }
                                    else
                                    {
                                        Thread.Sleep(50);
                                        // The continue skips the errorLogger.Write at the end of
                                        // the pass, so nothing is written while the file is
                                        // absent.
                                        continue;
                                    }

                                }
                                else
                                {
                                    // In one-shot mode the loop ends only when ProcessNewDataChunk
                                    // returns false or the file is missing. A true return marks
                                    // the status lagging and calls it again on the next pass.
                                    if (File.Exists(inputFile))
                                    {
                                        shutdown = !transformer.ProcessNewDataChunk();
                                        pipelineStatus = shutdown ? PipeLineStatus.complete : PipeLineStatus.lagging;
                                    }
                                    else
                                    {
                                        // Unlike continuous mode, which waits for the file, a
                                        // missing input file ends one-shot mode at once with
                                        // status complete.
                                        errorLogger.LogData("Input file doesn't exist, Terminating Transform Widget.");
                                        pipelineStatus = PipeLineStatus.complete;
                                        shutdown = true;
                                    }
                                }
                            }
                            // Runs once per pass, whether or not a command or a chunk was handled.
                            errorLogger.Write();
                        }
                        break;
                    }
                    catch (Exception e)
                    {
                        errorLogger.LogData("Processing failure, Terminating Transform Widget. " + e.Message + ".");
                        errorLogger.Write();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false after logging a reason when the config can't be read or parsed, lacks a
        /// required section, or the Transformer constructor throws. The output file is deleted
        /// first, even if a later step fails.
        /// </summary>
        private static bool InitializeTransformer(string configFile, string inputFile, string outputFile)
        {
            //  Handle file writing internally, so delete file if it's already there.
            if (File.Exists(outputFile))
            {
                File.Delete(outputFile);
            }

            string configFileTxt;

            //  Load the configuration file.
            try
            {
                StreamReader cfgFileIn = new StreamReader(configFile);
                configFileTxt = cfgFileIn.ReadToEnd();
                cfgFileIn.Close();
            }
            catch (Exception e)
            {
                errorLogger.LogData("Unable To read configuration file. " + e.Message + ".");
                return false;
            }

            Dictionary<string, object> cfgData;

            try
            {
                cfgData = JsonConvert.DeserializeObject<Dictionary<string, object>>(configFileTxt);
            }
            catch (Exception e)
            {
                errorLogger.LogData("Unable To parse configuration file. " + e.Message + ".");
                return false;
            }


            //  Check that the format of the cfg file is as expected.
            if (cfgData.ContainsKey("register") == false)
            {
                errorLogger.LogData("Unable To parse configuration file. Missing \"register\" section.");
                return false;
            }

            // Newtonsoft gives a nested object back as an object value whose ToString is JSON
            // text, so the "register" section is parsed a second time into its own dictionary.
            Dictionary<string, object> regCfg =
                JsonConvert.DeserializeObject<Dictionary<string, object>>(cfgData["register"].ToString());

            // Only the presence of keys is checked here: "register" must hold "row" and "global",
            // and "transform" must exist at the top level.
            if (regCfg.ContainsKey("row") == false)
            {
                errorLogger.LogData("Unable To parse configuration file. Missing \"register:row\" section.");
                return false;
            }

            if (regCfg.ContainsKey("global") == false)
            {
                errorLogger.LogData("Unable To parse configuration file. Missing \"register:global\" section.");
                return false;
            }

            if (cfgData.ContainsKey("transform") == false)
            {
                errorLogger.LogData("Unable To parse configuration file. Missing \"transform\" section.");
                return false;
            }

            DatFileReader inTextFile = new DatFileReader(new FileReader(inputFile, dataReadChunkSize));

            //  create Output File
            DatFileWriter outTextFile = new DatFileWriter(new BRIRIREX.Stream.OutfileStreamProvider(outputFile) { OverwriteText = true });

            try
            {
                // Each build gets new, empty RowRegister and GlobalRegister instances. The
                // Transformer receives the whole config dictionary, not only the checked sections.
                transformer = new Transformer(cfgData, inTextFile, outTextFile, errorLogger, new RowRegister(), new GlobalRegister());
            }
            catch (Exception e)
            {
                errorLogger.LogData("Unable To to create the transformation object. " + e.Message + ".");
                return false;
            }
            return true;
        }

        /// <summary>
        /// For example, the default 32003 passes, while 80 and 70000 each fail with their own
        /// message.
        /// </summary>
        private static bool IsValidPort(int port)
        {
            if (port < 1024)
            {
                Console.WriteLine("MVTransform: Ports under 1024 are reserved for system services.");
                return false;
            }
            if (port > 65535)
            {
                Console.WriteLine("MVTransform: Invalid port. Port number must be less than 65536.");
                return false;
            }
            return true;
        }

        private static bool IsValidInputFile(string inputFile)
        {
            return IsValidFilePath(inputFile, "input");
        }

        private static bool IsValidOutputFile(string outputFile)
        {
            return IsValidFilePath(outputFile, "output");
        }

        /// <summary>
        /// The config file must already exist, while output paths only need an existing directory.
        /// </summary>
        private static bool IsValidConfigFile(string configFile)
        {
            if (IsValidFilePath(configFile, "configuration") == false)
                return false;
            if (File.Exists(configFile) == false)
            {
                Console.WriteLine("MVTransform: Invalid Configuration File. File \"" + configFile + "\" does not exist.");
                return false;
            }
            return true;
        }

        private static bool IsValidErrorLogFile(string errorLogFile)
        {
            if (errorLogFile == "")
            {
                Console.WriteLine("MVTransform: Invalid Error Log File. Filename must be specified.");
                return false;
            }
            if(IsValidFilePath(errorLogFile, "error log") == false)
                return false;
            return true;
        }

        private static bool IsValidCommandDumpFile(string commandDump)
        {
            if (commandDump == "")
            {
                Console.WriteLine("MVTransform: Invalid Command Dump File. Filename must be specified.");
                return false;
            }
            if (IsValidFilePath(commandDump, "command dump") == false)
                return false;
            return true;
        }

        /// <summary>
        /// Checks only that the path parses and that its directory exists; the file itself need not
        /// exist. For "logs/err.txt", a logs folder under the current directory must exist.
        /// </summary>
        private static bool IsValidFilePath(string testPath, string pathDesignator)
        {
            string dirChk = "";
            try
            {
                // GetFullPath resolves a relative path against the current directory before the
                // directory part is taken, and it throws for malformed paths.
                dirChk = Path.GetDirectoryName(Path.GetFullPath(testPath));
            }
            catch (ArgumentException)
            {
                Console.WriteLine("MVTransform: The " + pathDesignator + " path \"" + testPath + "\" is malformed!");
                return false;
            }
            catch (PathTooLongException)
            {
                Console.WriteLine("MVTransform: The " + pathDesignator + " path is too long.");
                return false;
            }
            catch (Exception)
            {
                Console.WriteLine("MVTransform: Unable to find " + pathDesignator + " path \"" + testPath + "\".");
                return false;
            }

            string fileChk = "";
            try
            {
                fileChk = Path.GetFileName(testPath);
            }
            catch (ArgumentException)
            {
                Console.WriteLine("MVTransform: The " + pathDesignator + " file name \"" + fileChk + "\"is malformed!");
                return false;
            }
            catch (Exception)
            {
                Console.WriteLine("MVTransform: Unable to find " + pathDesignator + " file name \"" + fileChk + "\".");
                return false;
            }

            if (Directory.Exists(dirChk) == false)
            {
                Console.WriteLine("MVTransform: The " + pathDesignator + " file path \"" + dirChk + "\" doesn't exist!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The match ignores case, so "Continuous" selects continuous mode. Any other text fails
        /// and leaves runMode unchanged.
        /// </summary>
        private static bool IsValidRunMode(string mode)
        {
            bool retval = false;
            switch (mode.ToLower())
            {
                case "one-shot":
                    runMode = RunMode.OneShot;
                    retval = true;
                    break;
                case "continuous":
                    runMode = RunMode.Continuous;
                    retval = true;
                    break;
                default:
                    retval = false;
                    break;
            }
            if (!retval)
            {
                Console.WriteLine("MVTransform: Invalid mode argument: '{0}'.", mode);
            }
            return retval;
        }

        /// <summary>
        /// Drops empty names, then compares each remaining name with every later one by exact,
        /// case-sensitive equality. For example, {"a", "", "a"} loses the empty entry and then
        /// finds "a" twice. The caller's list is modified by the removals.
        /// </summary>
        private static bool AreOutfilesUnique(List<string> filenames)
        {
            bool unique = true;

            int fnCount = filenames.Count;
            for (int i = 0; i < fnCount; i++)
            {
                if (filenames[i] == "")
                {
                    filenames.RemoveAt(i);
                    fnCount--;
                    // Stepping i back after RemoveAt stops the next element, which has shifted
                    // into slot i, from being skipped.
                    i--;
                }
            }

            while (unique && filenames.Count > 1)
            {
                string currentChk = filenames[0];
                filenames.RemoveAt(0);

                foreach (string checkfile in filenames)
                {
                    if (checkfile == currentChk)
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
        /// Prints the assembly name and versions, then every option not marked hidden, then the
        /// single-letter commands.
        /// </summary>
        private static void ShowHelp(OptionSet p)
        {
            Assembly productInfo = Assembly.GetExecutingAssembly();
            string versionPath = productInfo.GetName().Version.ToString();
            System.Diagnostics.FileVersionInfo fileInfo =
                System.Diagnostics.FileVersionInfo.GetVersionInfo(productInfo.Location);
            Console.WriteLine("Assembly = " + productInfo.GetName().Name);
            Console.WriteLine("Software Version = " + versionPath);
            Console.WriteLine("File Version = " + fileInfo.FileVersion);
            Console.WriteLine("Usage: MVTransform [OPTIONS] ");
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
