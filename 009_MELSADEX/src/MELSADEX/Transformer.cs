/*
 * Pulls data lines from a reader, sets each into a row register, runs a compiled command tree over
 * it and records the resulting line to a writer. ProcessNewDataChunk drives everything. On the
 * first line it builds the registers and output headers from the "register" config. Then each line
 * is either consumed as part of a PARAMS comment block, which feeds the global register, or
 * evaluated by the "transform" tree, which is compiled lazily on first use. Every line is recorded
 * whichever path it took, and the writer flushes once per chunk after initialization.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRIRIREX.FileIO.Interfaces;
using BRIRIREX.Logger.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELSADEX
{
	class Transformer
	{
		IDatFileReader reader;
		IDatFileWriter writer;
		Command.CommandBase commandTree;
		IRowRegister rowRegister;
		Interfaces.IGlobalRegister globalRegister;
		Dictionary<string, object> jsonConfig;
		IInfoLogger errorLogger;
		/// <summary>
		/// Neither flag is reset anywhere here, so initialization and compilation each happen at
		/// most once per instance.
		/// </summary>
		private bool initialized=false;
		private bool commandsCompiled = false;
        /// <summary>
        /// Kept across calls, so a PARAMS block split across two chunks keeps routing its lines to
        /// the global register.
        /// </summary>
        private bool inParamsSection = false;
        private bool initForPassthrough = true;

		public Transformer(Dictionary<string, object> config, IDatFileReader freader, IDatFileWriter fwriter, IInfoLogger logger, IRowRegister rowReg, 
			Interfaces.IGlobalRegister globalReg)
		{
			jsonConfig = config;
			errorLogger = logger;
			reader = freader;
			writer = fwriter;
			rowRegister = rowReg;
			globalRegister = globalReg;
            if (config.ContainsKey("params"))
            {
                Dictionary<string, object> paramsdict = JsonConvert.DeserializeObject<Dictionary<string, object>>(config["params"].ToString());

                if (paramsdict.ContainsKey("init_for_passthrough"))
                {
                    // The value must deserialize as a JSON boolean; any other type makes this cast
                    // throw.
                    initForPassthrough = (bool)paramsdict["init_for_passthrough"];
                }
            }
		}

		private bool HandlingParams()
        {
            var handled = false;

            // Lines without a "_comment" column are never treated as parameters.
            if (rowRegister.KeyExists("_comment"))
            {
                // BEGIN is tested before END, so a comment containing both markers opens the
                // block.
                if (rowRegister.GetValue("_comment").Contains("BEGIN:PARAMS"))
                {
                    inParamsSection = true;
                    handled = true;
                }
                else if (rowRegister.GetValue("_comment").Contains("END:PARAMS"))
                {
                    inParamsSection = false;
                    handled = true;
                }
                else if (inParamsSection)
                {
                    handled = true;
                    var val = rowRegister.GetValue("_comment");
                    // Inside the block, "rate=5" splits into two items and sets in-key "rate" to
                    // "5" if that key exists; "a=b=c" gives three items and is ignored.
                    var items = val.Split('=');
                    if (items.Length == 2)
                    {
                        if (globalRegister.InKeyExists(items[0]))
                        {
                            globalRegister.SetInValue(items[0], items[1]);
                        }
                    }


                }
            }
            return handled;
        }

			/// <summary>
		/// Called to process anything currently in the input queue. Returns when the currently available input is handled or after some maximum
		/// amount of time has elapsed.
		/// </summary>
		/// <returns><c>true</c>, if new data was available on this cycle, <c>false</c> otherwise.</returns>
		public Boolean ProcessNewDataChunk()
		{
			DateTime start = DateTime.UtcNow;      // get first time stamp

			reader.ReadFile();

			// The 1000 ms budget is checked only before each line, so one slow line can push a
			// chunk past it.
			while(reader.HasData() && (DateTime.UtcNow - start).TotalMilliseconds < 1000)
			{
				if(!initialized)
					Initialialize();
				
				//read the next data line and place record it in the row storage
				rowRegister.SetData(reader.GetNextDataLine());

                // Parameter lines skip evaluation but are still written out below.
                if (!HandlingParams())
                {
                    //evaluate globally stored command tree.
                    if (!commandsCompiled)
                    {
                        CompileCommands();
                    }
                    commandTree.Evaluate();
                }
				//add the data to the output
				writer.RecordDataLine(rowRegister.GetData());
			}
            // If no line has arrived yet, the headers are unset, so nothing is flushed.
            if (initialized)
                writer.WriteData();
            
			// True here means the time budget stopped the loop with lines still waiting.
			return reader.HasData();
		}

        /// <summary>
        /// Initialializes the transformer (only done after first record is read so we can process the header.
        /// </summary>
        void Initialialize()
        {
			// A missing "register" key throws here.
			Dictionary<string, object> config = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonConfig["register"].ToString());

            if (config.ContainsKey("row"))
            {
				JArray cfg = (JArray)config["row"];
				rowRegister.InitRegister(reader.GetDataHeader(), cfg, initForPassthrough);
            }
            if (config.ContainsKey("global"))
            {
				JArray cfg = (JArray)config["global"];
				globalRegister.InitRegister(cfg);
            }
            
			writer.FileHeader = reader.GetFileHeader();
			// GetHeader reads the register that InitRegister just built, so this assignment must
			// come after it.
			writer.DataHeader = rowRegister.GetHeader();
			
			initialized = true;
		}

		void CompileCommands()
		{
			try
			{
				// Every exception is logged and rethrown as
				// CommandTreeCompilationFailureException; commandsCompiled then stays false.
				commandTree = Compiler.Compile(jsonConfig["transform"], rowRegister, globalRegister);
			}
			
			catch(CompilerException err)
			{
				errorLogger.LogData("Unable to compile command sequence. " + err.Message + ".");
                throw new CommandTreeCompilationFailureException("");
            }
			
			catch(MELSADEXException ex)
			{
				errorLogger.LogData("Unable to compile command sequence. " + ex.Message + ".");
                throw new CommandTreeCompilationFailureException("");
            }
			
			catch(Exception)
			{
				errorLogger.LogData("Unable to compile command sequence. Unhandled exception.");
                throw new CommandTreeCompilationFailureException("");
            }
			
			// A null tree counts as a failure too, though nothing is logged for it.
			if(commandTree == null)
			{
                throw new CommandTreeCompilationFailureException("");
            }
			commandsCompiled = true;
		}
    }
}
