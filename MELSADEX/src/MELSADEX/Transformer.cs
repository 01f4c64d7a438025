/*
 * Reads data lines, applies a compiled command tree to each one, and writes the lines out. On the
 * first line, ProcessNewDataChunk initializes the row and global registers from the "register"
 * config and copies headers to the writer. For each line it then loads the row register and lets
 * parameter-block comments set global inputs. It compiles "transform" on the first non-parameter
 * line and evaluates the tree. Every line is recorded to the writer, and the batch is flushed once
 * per call.
 */
using MELSADEX.Command;
using MELSADEX.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRIRIREX.FileIO.Interfaces;
using BRIRIREX.Logger.Interfaces;
using System;
using System.Collections.Generic;

namespace MELSADEX
{
    internal class Transformer
    {
        private IDatFileReader reader;
        private IDatFileWriter writer;
        private CommandBase commandTree;
        private IRowRegister rowRegister;
        private IGlobalRegister globalRegister;
        private Dictionary<string, object> jsonConfig;
        /// <summary>
        /// Set by Initialialize once the first line is available, so the reader's headers exist
        /// before the registers are built.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Compilation waits for the first line outside a parameter block, so any leading parameter
        /// lines have already reached the global register.
        /// </summary>
        private bool commandsCompiled = false;
        /// <summary>
        /// True between BEGIN:PARAMS and END:PARAMS comment lines; it persists across calls, so a
        /// block may span chunks.
        /// </summary>
        private bool inParamsSection = false;
        /// <summary>
        /// Defaults to true unless params.init_for_passthrough overrides it; it is handed to the
        /// row register's InitRegister.
        /// </summary>
        private bool initForPassthrough = true;
        private IInfoLogger errorLogger;

        public Transformer(Dictionary<string, object> config, IDatFileReader freader, IDatFileWriter fwriter, IInfoLogger logger, IRowRegister rowReg, IGlobalRegister globalReg)
        {
            this.jsonConfig = config;
            this.errorLogger = logger;
            this.reader = freader;
            this.writer = fwriter;
            this.rowRegister = rowReg;
            this.globalRegister = globalReg;

            if (config.ContainsKey("params"))
            {
                // params is re-serialized and parsed as a dictionary; the bool cast throws if
                // init_for_passthrough is not a JSON boolean.
                Dictionary<string, object> aDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(config["params"].ToString());
                if (aDict.ContainsKey("init_for_passthrough"))
                {
                    this.initForPassthrough = (bool)aDict["init_for_passthrough"];
                }
            }
        }

        public bool ProcessNewDataChunk()
        {
            // Each call handles lines for about one second at most, so a large file is processed
            // over several calls; the check runs before each line, so a line already started
            // always finishes.
            var start = DateTime.UtcNow;
            this.reader.ReadFile();

            while (this.reader.HasData() && (DateTime.UtcNow - start).TotalMilliseconds < 1000)
            {
                if (this.initialized == false)
                {
                    this.Initialialize();
                }

                // Parameter lines are loaded and recorded like data lines, so they pass through to
                // the output unevaluated.
                this.rowRegister.SetData(this.reader.GetNextDataLine());
                if (!this.HandlingParams())
                {
                    if (this.commandsCompiled == false)
                    {
                        this.CompileCommands();
                    }

                    this.commandTree.Evaluate();
                }

                this.writer.RecordDataLine(this.rowRegister.GetData());
            }

            // No flush happens before the first line arrives, because only Initialialize sets the
            // writer's headers.
            if (this.initialized == true)
            {
                try
                {
                    // Write failures are logged and not rethrown, so later calls keep processing.
                    this.writer.WriteData();
                }
                catch (DatfileWriterWriteFailure ex)
                {
                    this.errorLogger.LogData("Unable to write dataline. " + ex.Message + ".");
                }
                catch (DataHeaderNotDefinedException ex)
                {
                    this.errorLogger.LogData("Unable to write data header. " + ex.Message + ".");
                }
            }

            // Reading again after the flush lets the return value report whether more lines remain
            // for another call.
            this.reader.ReadFile();
            return this.reader.HasData();
        }

        /// <summary>
        /// Returns true for every line of a parameter block, including its BEGIN and END markers,
        /// so the caller skips evaluation for that line.
        /// </summary>
        private bool HandlingParams()
        {
            bool ret = false;

            if (this.rowRegister.GetComment().Contains("BEGIN:PARAMS"))
            {
                this.inParamsSection = true;
                ret = true;
            }
            else if (this.rowRegister.GetComment().Contains("END:PARAMS"))
            {
                this.inParamsSection = false;
                ret = true;
            }
            else if (this.inParamsSection)
            {
                ret = true;
                string s = this.rowRegister.GetComment();
                // A comment such as rate=5 sets the in-key rate to 5 if it exists; comments with
                // no '=' or with several are ignored, and parts are not trimmed, so "rate = 5"
                // looks up "rate ".
                var parts = s.Split('=');
                if (parts.Length == 2 && this.globalRegister.InKeyExists(parts[0]))
                {
                    this.globalRegister.SetInValue(parts[0], parts[1]);
                }
            }

            return ret;
        }

        /// <summary>
        /// Requires a "register" key in the config; a missing row or global section leaves that
        /// register uninitialized. The output data header comes from the row register rather than
        /// the reader, so it reflects the register's layout.
        /// </summary>
        private void Initialialize()
        {
            Dictionary<string, object> registerJsonConfig = JsonConvert.DeserializeObject<Dictionary<string, object>>(this.jsonConfig["register"].ToString());
            if (registerJsonConfig.ContainsKey("row"))
            {
                JArray rowJson = (JArray)registerJsonConfig["row"];
                this.rowRegister.InitRegister(this.reader.GetFileHeader(), this.reader.GetDataHeader(), rowJson, this.initForPassthrough);
            }

            if (registerJsonConfig.ContainsKey("global"))
            {
                JArray gJson = (JArray)registerJsonConfig["global"];
                this.globalRegister.InitRegister(gJson);
            }

            this.writer.FileHeader = this.reader.GetFileHeader();
            this.writer.DataHeader = this.rowRegister.GetHeader();
            this.initialized = true;
        }

        /// <summary>
        /// Every failure, including a null tree, is logged where a message exists and surfaces as
        /// CommandTreeCompilationFailureException; commandsCompiled stays false in that case.
        /// </summary>
        private void CompileCommands()
        {
            try
            {
                this.commandTree = Compiler.Compile(this.jsonConfig["transform"], this.rowRegister, this.globalRegister);
            }
            catch (CompilerException ex)
            {
                this.errorLogger.LogData("Unable to compile command sequence. " + ex.Message + ".");
                throw new CommandTreeCompilationFailureException("");
            }
            catch (MELSADEXException ex)
            {
                this.errorLogger.LogData("Unable to compile command sequence. " + ex.Message + ".");
                throw new CommandTreeCompilationFailureException("");
            }
            catch (DllNotFoundException ex)
            {
                this.errorLogger.LogData(ex.Message);
                throw new CommandTreeCompilationFailureException("");
            }
            catch (Exception ex)
            {
                this.errorLogger.LogData(ex.Message);
                this.errorLogger.LogData("Unable to compile command sequence. Unhandled exception.");
                throw new CommandTreeCompilationFailureException("");
            }

            if (this.commandTree == null)
            {
                throw new CommandTreeCompilationFailureException("");
            }

            this.commandsCompiled = true;
        }
    }
}
