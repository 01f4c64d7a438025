/*
 * Starts a transform process from command-line options, then drives it with commands received over
 * a local TCP port. Main checks the port and paths, builds the CAN bus logger, and calls
 * InitializeTransformer, which reads the JSON config, checks its required sections and builds a
 * Transformer over the input and output files. The main loop polls the command channel, updates
 * the shared static status fields and, while running, processes one input chunk per pass. In
 * one-shot mode it ends when no chunk remains or the input is missing; in continuous mode it keeps
 * polling until an Abort arrives.
 */
using System;
using System.Collections.Generic;
using Mono.Options;
using System.IO;
using System.Text.RegularExpressions;
using BRIRIREX.Logger;
using SocketComm;
using BRIRIREX.CANBus;
using BRIRIREX.Stream;
using MELSADEX.Command;

namespace MELSADEX
{
    class Program
    {
        /// <summary>
        /// Replaced by each successful InitializeTransformer call, including one made for a Refresh
        /// command.
        /// </summary>
        private static Transformer transformer;
        private static InfoLogger errorLogger;
        /// <summary>
        /// Gates chunk processing in the main loop: only Running lets a chunk be processed.
        /// </summary>
        private static MELSADEXStatus status = MELSADEXStatus.StartingUp;
        /// <summary>
        /// Reported to clients through GetStatus; Pause sets it to Paused, but Resume leaves it
        /// unchanged until the next chunk is processed.
        /// </summary>
        private static PipeLineStatus pipelineStatus = PipeLineStatus.StartingUp;
        /// <summary>
        /// Set by ValidateRunMode during option checks; one-shot unless the mode option says
        /// otherwise.
        /// </summary>
        private static RunMode runMode = RunMode.OneShot;
        /// <summary>
        /// Passed to every FileReader as its chunk size.
        /// </summary>
        private static long dataReadChunkSize = long.MaxValue; 
        static void Main(string[] args)
        {
            bool show_help = false;
            // Defaults apply when an option is absent; an empty config path skips its path check,
            // and reading it then fails inside InitializeTransformer.
            string configFile = "MVTransform.cfg";
            string inputFile = "MVTransform.in.dat";
            string outputFile = "MVTransform.out.dat";
            string errorLogFile = "MVTransform.log";
            string commandDump = "";
            int port = 32003;
            string mode = "one-shot";

            // Each entry maps its aliases to a setter; a trailing '=' marks an option that needs a
            // value, and the port is parsed as an int, so a non-number raises OptionException,
            // caught below.
            var p = new OptionSet() {
                { "?|help|h", "displays help text", 
                    v => show_help = v != null },
                { "p=|port=", "the startup port for command communications",
                    (int i) => port = i },
                { "c=|config-file=", "the location of .cfg read at startup",
                    v => configFile = v },
                { "i=|in=|input=", "location and name of input file",
                    v => inputFile = v },
                { "o=|output=", "the output file path and name",
                    v => outputFile = v },
                { "d=|command-dump=", "save all commands and response strings to file",
                    v => commandDump = v },
                { "m=|mode=", "'one-shot' or 'continuous' mode",
                    v => mode = v },
                { "e=|errorLog=", "the error logfile path path",
                    v => errorLogFile = v },
            };

            try
            {
                // Arguments matching no option are returned here and not used further.
                List<string> extra = p.Parse(args);

                // Ports are limited to 1024 through 65535; a value outside ends the program before
                // any path is checked.
                if (port < 1024)
                {
                    Console.WriteLine("MELSADEX: Ports under 1024 are reserved for system services.");
                    return;
                }
                if (port > 65535)
                {
                    Console.WriteLine("MELSADEX: Invalid port. Port number must be less than 65536.");
                    return;
                }
                if (configFile == "") { }
                else if (!IsValidFilePath(configFile, "config"))
                {
                    return;
                }
                // Unlike the other paths, the output path may not be empty.
                if (outputFile == "")
                {
                    Console.WriteLine("MELSADEX: An output file must be specified.");
                    return;
                }
                if (!IsValidFilePath(outputFile, "output"))
                {
                    return;
                }
                // An empty error log or command dump path skips validation.
                if (errorLogFile != "" && ! IsValidFilePath(errorLogFile, "error log"))
                {
                    return;
                }
                if (commandDump != "" && ! IsValidFilePath(commandDump, "command dump"))
                {
                    return;
                }
                // ValidateRunMode also stores the parsed mode in runMode, so it must run before
                // the main loop reads that field.
                if (!ValidateRunMode(mode))
                {
                    Console.WriteLine("Invalid mode argument: '{0}'. Try 'MELSADEX --help' for more information", mode);
                    return;
                }
            }
            catch (OptionException oe)
            {
                Console.Write("MELSADEX: ");
                Console.WriteLine(oe.Message);
                Console.WriteLine("Try `MELSADEX --help' for more information.");
                return;
            }

            // Help is shown only after all checks pass, so --help combined with a bad option
            // prints the error instead.
            if (show_help)
            {
                ShowHelp(p);
            }
            else
            {
                CANBus canBus;
                try
                {
                    canBus= new CANBus();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Unable To create CANBus object.");
                    Console.WriteLine(ex.Message);
                    return;
                }

                // The logger is built on the CAN bus and the error log file, then set as the bus's
                // ErrorLog.
                errorLogger = new InfoLogger(canBus, new OutfileStreamProvider(errorLogFile), true);
                canBus.ErrorLog = errorLogger;
                // On failure the reason has already been logged; Write is called before leaving.
                if (!InitializeTransformer(configFile, inputFile, outputFile))
                {
                    errorLogger.Write();
                    return;
                }

                CommandChannel commandChannel = new CommandChannel(
                                new SocketComm.Listener(new NetworkListener(port)),
                                new OutfileStreamProvider(commandDump), 
                                errorLogger);
                status = MELSADEXStatus.Running;
                try
                {
                    bool done = false;
                    while (!done)
                    {
                        string response = "";
                        // None means there is nothing to handle on this pass, and the loop goes
                        // straight on to data processing.
                        MELSADEXCommand cmd = commandChannel.GetCommand(out response);
                        if (cmd != MELSADEXCommand.None)
                        {
                            string responseText = "";
                            switch (cmd)
                            {
                                case MELSADEXCommand.Abort:
                                    // Abort still gets a response, and the data step of this pass
                                    // still runs before the loop ends.
                                    done = true;
                                    break;
                                case MELSADEXCommand.Pause:
                                    status = MELSADEXStatus.Paused;
                                    pipelineStatus = PipeLineStatus.Paused;
                                    break;
                                case MELSADEXCommand.Resume:
                                    status = MELSADEXStatus.Running;
                                    break;
                                case MELSADEXCommand.GetStatus:
                                    // Doubled braces are literal braces in String.Format, giving
                                    // for example {"pipeline_status" : Running}.
                                    responseText = String.Format("{{\"pipeline_status\" : {0}}}", pipelineStatus.ToString());
                                    break;

                                case MELSADEXCommand.Refresh:
                                    try
                                    {
                                        // Refresh rebuilds the transformer from the same paths,
                                        // which deletes the output file; on failure Main returns
                                        // without answering the command.
                                        if (!InitializeTransformer(configFile, inputFile, outputFile))
                                        {
                                            errorLogger.Write();
                                            return;
                                        }
                               
                                    }
                                    catch (Exception)
                                    {
                            
                                        // The rethrow passes any exception to the outer handler,
                                        // which logs it and ends the program.
                                        throw;
                                    }

                                    break;

                                default:
                                    // This also ends the program through the outer catch, with no
                                    // response sent.
                                    throw new System.ArgumentException("Invalid command: " + cmd + ". Command not handled.");
                            }

                            // Every handled command gets a response; an empty string is sent when
                            // the command has no text to return.
                            commandChannel.SendResponse(responseText);
                        }

                        if(status == MELSADEXStatus.Running)
                        {
                            // In continuous mode a false result from ProcessNewDataChunk reports
                            // Paused but keeps the loop going, and a missing input file skips the
                            // rest of the pass, including the log Write.
                            if (MELSADEX.Program.runMode == RunMode.Continuous)
                            {
                                if(File.Exists(inputFile))
                                    pipelineStatus = transformer.ProcessNewDataChunk() ? PipeLineStatus.Running : PipeLineStatus.Paused;
                                else
                                    continue;
                            }
                            else
                            {
                                if (File.Exists(inputFile))
                                {
                                    // In one-shot mode a false result from ProcessNewDataChunk
                                    // marks the run Complete and ends the loop.
                                    done = ! transformer.ProcessNewDataChunk();
                                    pipelineStatus = done ? PipeLineStatus.Complete : PipeLineStatus.Running;
                                }
                                else
                                {
                                    errorLogger.LogData("Input file doesn't exist, Terminating Transform Widget.");
                                    pipelineStatus = PipeLineStatus.Complete;
                                    done = true;
                                }
                            }
                        }                        
                        // Called once per pass that reaches the end of the loop body.
                        errorLogger.Write();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the loop, including an unhandled command, ends processing
                    // once logged.
                    errorLogger.LogData("Processing failure, Terminating Transform Widget. " + ex.Message + ".");
                    errorLogger.Write();
                }
            }
        }

        /// <summary>
        /// Returns false after logging the reason for each failure. Any existing output file is
        /// deleted first, even when the config then fails to load. Only the presence of the
        /// register, register:row, register:global and transform keys is checked here; their
        /// contents are left to Transformer.
        /// </summary>
        private static bool InitializeTransformer(string configFile, string inputFile, string outputFile)
        {
            if(File.Exists(outputFile)) File.Delete(outputFile);
            
            string cfgJson;
            try
            {
                StreamReader cfgReader = new StreamReader(configFile);
                cfgJson = cfgReader.ReadToEnd();
                cfgReader.Close();
            }
            catch (Exception ex)
            {
                errorLogger.LogData("Unable To read configuration file. " + ex.Message + ".");
                return false;
            }

            Dictionary<string, object> thejson;
            try
            {
                thejson = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(cfgJson);
            }
            catch (Exception ex)
            {
                errorLogger.LogData("Unable To parse configuration file. " + ex.Message + ".");
                return false;
            }

            if (! thejson.ContainsKey("register"))
            {
                errorLogger.LogData("Unable To parse configuration file. Missing \"register\" section.");
                return false;
            }
            // The register section is turned back into JSON text and parsed again so its keys can
            // be read as a dictionary.
            Dictionary<string, object> inreg = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(thejson["register"].ToString());
            if (!inreg.ContainsKey("row"))
            {
                errorLogger.LogData("Unable To parse configuration file. Missing \"register:row\" section.");
                return false;
            }
            if (!inreg.ContainsKey("global"))
            {
                errorLogger.LogData("Unable To parse configuration file. Missing \"register:global\" section.");
                return false;
            }
            if (!thejson.ContainsKey("transform"))
            {
                errorLogger.LogData("Unable To parse configuration file. Missing \"transform\" section.");
                return false;
            }

            FileIO.DatFileReader reader = new FileIO.DatFileReader(new FileReader(inputFile, dataReadChunkSize));
            DatFileWriter writer = new DatFileWriter(new OutfileStreamProvider(outputFile) { OverwriteText = true });

            try
            {
                // New, empty registers are passed on each call, so values set before a Refresh are
                // not carried over.
                transformer = new Transformer(thejson, reader, writer, errorLogger, new RowRegister(), new GlobalRegister());
            }
            catch (Exception ex)
            {
                errorLogger.LogData("Unable To to create the transformation object. " + ex.Message + ".");
                return false;
            }

            return true;
        }

        private static void ShowHelp(OptionSet p)
        {
            Console.WriteLine("Usage: MELSADEX [OPTIONS]+ ");
            Console.WriteLine("Initialize generic transform widget.");
            Console.WriteLine();
            Console.WriteLine("Options:");
            p.WriteOptionDescriptions(Console.Out);
        }

        /// <summary>
        /// Sets runMode as a side effect; any string other than the two exact, case-sensitive names
        /// returns false and leaves runMode unchanged.
        /// </summary>
        static private bool ValidateRunMode(String mode)
        {
            bool result = false;
            switch (mode)
            {
                case "one-shot":
                    runMode = RunMode.OneShot;
                    result = true;
                    break;

                case "continuous":
                    runMode = RunMode.Continuous;
                    result = true;
                    break;
            }
            return result;
        }
        
        /// <summary>
        /// Checks only that the path parses and that its parent directory exists; the file itself
        /// need not exist. For example "out/x.dat" passes when an out folder exists under the
        /// current directory.
        /// </summary>
        static private bool IsValidFilePath(string testPath, string pathDesignator)
        {
            string testDir = "";
            try
            {
                testDir = Path.GetDirectoryName(Path.GetFullPath(testPath));
            }
            catch(ArgumentException )
            {
                Console.WriteLine("MELSADEX: The " + pathDesignator + " path \"" + testPath + "\" is malformed!");
                return false;
            }
            catch (PathTooLongException )
            {
                Console.WriteLine("MELSADEX: The " + pathDesignator + " path is too long.");
                return false;
            }
            catch (Exception )
            {
                Console.WriteLine("MELSADEX: Unable to find " + pathDesignator + " path \"" + testPath + "\".");
                return false;
            }

            string testFilename = "";
            try
            {
                testFilename = Path.GetFileName(testPath);
            }
            catch (ArgumentException)
            {
                Console.WriteLine("MELSADEX: The " + pathDesignator + " file name \"" + testFilename + "\"is malformed!");
                return false;
            }
            catch (Exception)
            {
                Console.WriteLine("MELSADEX: Unable to find " + pathDesignator + " file name \"" + testFilename + "\".");
                return false;
            }

            // A root path such as "C:\" gives a null directory name, which Directory.Exists
            // reports as false.
            if (!Directory.Exists(testDir))
            {
                Console.WriteLine("MELSADEX: The " + pathDesignator + " file path \"" + testDir + "\" doesn't exist!");
                return false;
            }
            return true;         
        }

        static bool IsValidFilename(string testName)
        {
            // Builds one character class from every invalid path character, escaped so none act as
            // regex syntax; a name containing any of them returns false.
            Regex containsABadCharacter = new Regex("[" + Regex.Escape(new string(Path.GetInvalidPathChars())) + "]");
            if (containsABadCharacter.IsMatch(testName) )
            {
                return false;
            } 
            return true;
        }
    }
}
