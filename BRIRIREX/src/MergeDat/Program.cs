using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using Mono.Options;

using MELSADEX;
using BRIRIREX.FileIO;
using BRIRIREX.FileIO.Interfaces;
using BRIRIREX.Logger;
using BRIRIREX.Stream;
using SocketComm;
using SocketComm.Interfaces;


namespace MergeDat
{
	/// <summary>
	/// Console entry point. Parses options, validates them, builds the merger, then loops: it
	/// handles at most one operator command and then one processing step per pass, until an abort
	/// or a completed one-shot run.
	/// </summary>
	class Program
	{
		private static Merger merger;
		private static InfoLogger errorLogger;
		private static MergeDatStatus status = MergeDatStatus.StartingUp;
		private static PipeLineStatus pipelineStatus = PipeLineStatus.starting_up;
		private static RunMode runMode = RunMode.OneShot;
		/// <summary>
		/// Passed to every FileReader that SetupMerger creates.
		/// </summary>
		private static long dataReadChunkSize = 16384;

		private static int MAX_FILE_COUNT = 10;
		/// <summary>
		/// Slot N-1 holds the path given by option -iN. A null slot means that option was not
		/// given.
		/// </summary>
		private static string[] inputFiles = new String[MAX_FILE_COUNT];
		
		/// <summary>
		/// Entry point
		/// </summary>
		/// <param name="args">Command line arguments</param>
		static void Main (string[] args)
		{
			bool show_help = false;

			string configFile = "MVMerge.cfg";
			string outputFile = "MVMerge.out.dat";
			string errorLogFile = "";
			string commandDump = "";

			int port = 32003;
			string mode = "one-shot";
			string pipeId = "";
			bool showPrompt = true;

			OptionSet p = new OptionSet () {
				
				{ "?|help|h", "displays help text", v => show_help = v != null },
				{ "p=|port=", "the startup port for command communications", (int i) => port = i},
				{ "c=|config-file=", "the location of .cfg read at startup", v => configFile = v},
				{ "o=|output=", "the output file path and name", v => outputFile = v},
				{ "d=|command-dump=", "save all commands and response strings to file", v => commandDump = v},
				{ "m=|mode=", "'one-shot' or 'continuous' mode", v => mode = v},
				{ "e=|errorLog=", "the error logfile path path", v => errorLogFile = v},
				{ "pipeId=", "", v => pipeId = v, true},
				{ "noPrompt", "", v => showPrompt = false, true}
			};

			/// Capture input files with 2-digits in their command line option.  Example: -i10="my/path/file.dat"
			for (int i = 1; i <= MAX_FILE_COUNT; i++)
			{
				// A copy is needed because every iteration of a for loop shares i. A lambda that
				// captured i would see 11 after the loop and index past the array.
				int index = i - 1;
				string iStr = i.ToString();
				// Registers -i1/--in1/--input1 through -i10/--in10/--input10.
				p.Add("i" + iStr + "=|in" + iStr + "=|input" + iStr + "=",
					"location and name of input file " + iStr + ".",
					v => inputFiles[index] = v);
			}

			try
			{
				// parse the command line
				List<string> extra = p.Parse (args);
				// Unrecognised arguments are only reported. They do not stop startup.
				foreach (string arg in extra)
				{
					Console.WriteLine ("'" + arg + "' is an not a supported command.");
				}

				// show some app description message
				if (show_help)
				{
					ShowHelp (p);
					return;
				}

				/// Make sure start arguments are valid at startup!
				bool check = true;
				// Once an empty slot is seen, any later filled slot is rejected. For example, -i1
				// and -i3 without -i2 fails. SetupMerger relies on this because it stops at the
				// first null slot.
				bool reportGap = false;
				for (int i = 0; i < MAX_FILE_COUNT; i++)
				{
					if (reportGap && inputFiles[i] != null)
					{
						Console.WriteLine("Missing input file. -i arguments must not have gaps in numbering.");
						return;
					}
					if (inputFiles[i] == null)
					{
						reportGap = true;
					}
				}

				for (int i = 0; i < inputFiles.Length; i++)
				{
					if (!String.IsNullOrEmpty(inputFiles[i]))
					{
						// Resolving now pins relative paths to the starting directory, so
						// AreOutfilesUnique compares resolved paths.
						inputFiles[i] = Path.GetFullPath(inputFiles[i]);
					}
				}
				// An empty string means the option was not given. It stays empty because
				// GetFullPath throws on "", and this lets the checks below report it.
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
				if (!IsValidPort(port)) { check = false; }
				if (!IsValidInputFile(inputFiles)) { check = false; }
				if (!IsValidOutputFile(outputFile)) { check = false; }
				if (!IsValidConfigFile(configFile)) { check = false; }
				if (!IsValidErrorLogFile(errorLogFile)) { check = false; }
				if (!IsValidCommandDumpFile(commandDump)) { check = false; }
				if (!IsValidRunMode(mode)){ check = false; }

				List<string> outFilenames = new List<string> ();
				outFilenames.Add (outputFile);
				outFilenames.Add (errorLogFile);
				outFilenames.Add (commandDump);

				// Names are compared as exact strings. The call also removes entries from
				// outFilenames.
				if (!AreOutfilesUnique (outFilenames)) { check = false; }

				if (check == false)
				{
					// Keeps the printed messages on screen for two seconds before exiting.
					Thread.Sleep (2000);
					return;
				}

			}
			catch (OptionException e)
			{
				Console.Write ("MVMerge: ");
				Console.WriteLine (e.Message);
				Console.WriteLine ("Try `MVMerge --help' for more information.");
				return;
			}

			// The logger exists only after validation, so option errors reach the console only.
			errorLogger = new InfoLogger (new TimestampProvider (),
				new OutfileStreamProvider (errorLogFile), true);

			// This runs before the try block below, so its exceptions are not caught or logged
			// there. It also deletes any existing output file.
			SetupMerger(configFile, outputFile);

			// Constructing the Listener starts listening and starts the socket service task at
			// once.
			CommandChannel channel = new CommandChannel(
				new SocketComm.Listener (new NetworkListener (port), showPrompt),
				new OutfileStreamProvider (commandDump),
				errorLogger);

			try
			{
				status = MergeDatStatus.Running;

				// When started with a pipe handle, the tool tells the parent process that startup
				// is done. WaitForPipeDrain blocks until the parent has read the line.
				if (pipeId != "")
				{
					using (AnonymousPipeClientStream pipeStream = new AnonymousPipeClientStream(PipeDirection.Out, pipeId))
					{
						try
						{
							using (StreamWriter sw = new StreamWriter(pipeStream))
							{
								sw.AutoFlush = true;
								sw.WriteLine("Startup Complete");
								pipeStream.WaitForPipeDrain();
							}
						}
						catch (IOException ex)
						{
							errorLogger.LogData("Client sync Error: " + ex.Message);
							errorLogger.Write();
							return;
						}
					}
				}

				bool bAbortData = false;

				while (!bAbortData)
				{
					MergeDatCommand command;
					string extra = "";

					// Returns None when no command is waiting.
					command = channel.GetCommand (out extra);
					
					if (command != MergeDatCommand.None)
					{
						string rsp = "";
						switch (command)
						{
							case MergeDatCommand.Abort:
								rsp = "Aborting";
								bAbortData = true;
								break;
							case MergeDatCommand.Pause:
								rsp = "Paused";
								status = MergeDatStatus.Paused;
								// Resume does not reset pipelineStatus. The next ProcessData call
								// sets it.
								pipelineStatus = PipeLineStatus.paused;
								break;
							case MergeDatCommand.Resume:
								rsp = "Resuming";
								status = MergeDatStatus.Running;
								break;
							case MergeDatCommand.GetStatus:
								// Doubled braces are literal braces in String.Format. This gives,
								// for example, {"pipeline_status" : "paused"}.
								rsp = String.Format("{{\"pipeline_status\" : \"{0}\"}}", pipelineStatus.ToString());
								break;
							case MergeDatCommand.Refresh:
								rsp = "Resuming";
								try
								{
									// Rebuilds the merger from the current config file. The output
									// file is deleted and all inputs are read from the start. The
									// paused or running state is left unchanged.
									SetupMerger(configFile, outputFile);
								}
								catch (Exception)
								{
									throw;
								}
								break;
							default:
								throw new ArgumentException ("Unknown command");
						}

						// Every command must get a response. The socket thread blocks in
						// ReceiveResponse until the command at the head of the queue is answered.
						channel.SendResponse (rsp);

						if (bAbortData)
						{
							// Gives the socket thread time to write "Aborting" before finally
							// closes the channel.
							Thread.Sleep (500);
						}
					}

					
					// check the status of the merger after processing commands
					if (status == MergeDatStatus.Running)
					{
						try
						{
							// If a TimestampOutOfOrderException is thrown, SetupMerger restarts
							// the merge from scratch and discards the output written so far.
							pipelineStatus = merger.ProcessData();

							// Nothing to merge yet: wait a little instead of spinning, short
							// enough to answer the server within its 300 ms.
							if (pipelineStatus == PipeLineStatus.tracking || pipelineStatus == PipeLineStatus.starting_up)
							{
								Thread.Sleep(50);
							}

							// A one-shot run ends here. Returning still passes through finally,
							// which closes the channel.
							if (pipelineStatus == PipeLineStatus.complete)
							{
								return;
							}
						}
						catch (TimestampOutOfOrderException)
						{
							// Something failed while processing data. Most likely the streaming
							// data feed timestamps have been reset.
							SetupMerger(configFile, outputFile);
						}
					}
				}

			}
			catch (MergeInitializationException ex)
			{
				// Both failure paths write the same message to the console and to the error log.
				string outputMsg = "MVMerge initialization failed. " + ex.Message;

				Console.WriteLine(outputMsg);

				errorLogger.LogData(outputMsg);
				errorLogger.Write();
			}
			catch (Exception ex)
			{
				string outputMsg = "MVMerge failed. Unhandled exception: " + ex.Message;

				Console.WriteLine(outputMsg);

				errorLogger.LogData(outputMsg);
				errorLogger.Write();
			}
			finally
			{
				// Runs on every exit from the try block, including the early returns.
				channel.SocketShutdown();
			}
		}

		/// <summary>
		/// Sets the up merger.
		/// </summary>
		static void SetupMerger(string configFile, string outputFile)
		{
			// The output is rewritten from empty on every setup, including refreshes and timestamp
			// resets.
			if (File.Exists(outputFile))
			{
				File.Delete(outputFile);
			}


			StreamReader fileStream;
			fileStream = new StreamReader(configFile);
			string jsonCfg = fileStream.ReadToEnd();
			fileStream.Close();
			// The top level of the config must be a JSON object, because it is read into a
			// string-keyed dictionary.
			Dictionary<string, object> mvCfgInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonCfg);

			OutfileStreamProvider ofsp = new OutfileStreamProvider(outputFile);
			ofsp.OverwriteText = true;
			DatFileWriter outputFileWriter = new DatFileWriter(ofsp);

			List<ITimestampedDatFileReader> inputFileReaders = new List<ITimestampedDatFileReader>();

			// Stops at the first empty slot. The gap check in Main ensures that no later slot is
			// filled.
			for (int i = 0; i < MAX_FILE_COUNT && inputFiles[i] != null; i++)
			{
				inputFileReaders.Add(
					new TimestampedDatFileReader(
						new FileReader(inputFiles[i], dataReadChunkSize),
						new TimestampProvider()));
			}
			
			// The continuous flag comes from runMode, which IsValidRunMode sets during startup.
			merger = new Merger(mvCfgInfo, inputFileReaders, outputFileWriter, new TimestampProvider(), errorLogger, runMode == RunMode.Continuous);

		}

		#region Input Verification

		/// <summary>
		/// Determines whether this specified port is valid.
		/// </summary>
		/// <returns><c>true</c> if this specified port is valid; otherwise, <c>false</c>.</returns>
		/// <param name="port">Port.</param>
		static bool IsValidPort(int port)
		{
			// Accepted range is 1024 to 65535 inclusive.
			if (port < 1024)
			{
				Console.WriteLine("MVMerge: Ports under 1024 are reserved for system services.");
				return false;
			}

			if (port > 65535)
			{
				Console.WriteLine("MVMerge: Invalid port. Port number must be less than 65536.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines whether this specified input file paths are valid.
		/// </summary>
		/// <returns><c>true</c> if this specified path is valid; otherwise, <c>false</c>.</returns>
		/// <param name="path">Path value.</param>
		static bool IsValidInputFile(string[] inputFiles)
		{
			bool rtn = true;
			int filecount = 0;

			// Null slots are skipped. Fewer than two given paths fails, for example -i1 alone.
			foreach (string path in inputFiles)
			{
				if (path != null) {
					if (!IsValidFilePath(path, "input"))
					{
						rtn = false;
					}
					filecount++;
				}
			}

			if (filecount < 2)
			{
				Console.WriteLine("Failed to start application. At least two input files must be specified.");
				rtn = false;
			}

			return rtn;
		}

		/// <summary>
		/// Determines whether this specified path is valid.
		/// </summary>
		/// <returns><c>true</c> if this specified path is valid; otherwise, <c>false</c>.</returns>
		/// <param name="path">Path.</param>
		static bool IsValidOutputFile(string outputFile)
		{
			return IsValidFilePath(outputFile, "output");
		}

		/// <summary>
		/// Determines whether this specified configuration file is valid.
		/// </summary>
		/// <returns><c>true</c> if this specified config is valid; otherwise, <c>false</c>.</returns>
		/// <param name="config">Config.</param>
		static bool IsValidConfigFile(string configFile)
		{
			if (!IsValidFilePath(configFile, "configuration"))
			{
				return false;
			}

			// The config path is not resolved with GetFullPath, so it is read relative to the
			// current directory on every setup.
			if (!File.Exists(configFile))
			{
				Console.WriteLine("MVMerge: Invalid Configuration File. File \"" + configFile + "\" does not exist.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines whether this specified error log file is valid.
		/// </summary>
		/// <returns><c>true</c> if this specified errorlog is valid; otherwise, <c>false</c>.</returns>
		/// <param name="errorLog">Error log.</param>
		static bool IsValidErrorLogFile(string errorLogFile)
		{
			// An empty name is rejected, so -e is effectively required.
			if (errorLogFile == "")
			{
				Console.WriteLine("MVMerge: Invalid Error Log File. Filename must be specified.");
				return false;
			}

			if (!IsValidFilePath(errorLogFile, "error log"))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines whether this specified command dump file is valid.
		/// </summary>
		/// <returns><c>true</c> if this specified command dump is valid; otherwise, <c>false</c>.</returns>
		/// <param name="commandDump">Command dump.</param>
		static bool IsValidCommandDumpFile(string commandDump)
		{
			// An empty name is rejected, so -d is effectively required.
			if (commandDump == "")
			{
				Console.WriteLine("MVMerge: Invalid Command Dump File. Filename must be specified.");
				return false;
			}
			if (!IsValidFilePath(commandDump, "command dump"))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines whether this specified file path is valid.
		/// </summary>
		/// <returns><c>true</c> if this specified path is valid; otherwise, <c>false</c>.</returns>
		/// <param name="path">Path.</param>
		static bool IsValidFilePath(string testPath, string pathDesignator)
		{
			string directory = "";
			try
			{
				// GetFullPath throws ArgumentException for empty or illegal paths. Other failures,
				// such as NotSupportedException, reach the generic handler.
				directory = Path.GetDirectoryName(Path.GetFullPath(testPath));
			}
			catch (ArgumentException)
			{
				Console.WriteLine("MVMerge: The " + pathDesignator + " path \"" + testPath + "\" is malformed!");
				return false;
			}
			catch (PathTooLongException)
			{
				Console.WriteLine("MVMerge: The " + pathDesignator + " path is too long.");
				return false;
			}
			catch (Exception)
			{
				Console.WriteLine("MVMerge: Unable to find " + pathDesignator + " path \"" + testPath + "\".");
				return false;
			}

			string filename = "";
			try
			{
				filename = Path.GetFileName(testPath);
			}
			catch (ArgumentException)
			{
				Console.WriteLine("MVMerge: The " + pathDesignator + " file name \"" + filename + "\"is malformed!");
				return false;
			}
			catch (Exception)
			{
				Console.WriteLine("MVMerge: Unable to find " + pathDesignator + " file name \"" + filename + "\".");
				return false;
			}

			// Only the containing directory must exist. The file itself may be absent.
			if (!Directory.Exists(directory))
			{
				Console.WriteLine("MVMerge: The " + pathDesignator + " file path \"" + directory + "\" doesn't exist!");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines whether this specified run mode could be valid
		/// </summary>
		/// <returns><c>true</c> if this specified mode is valid; otherwise, <c>false</c>.</returns>
		/// <param name="mode">Mode.</param>
		static bool IsValidRunMode (string mode)
		{
			bool validFlag = false;
			// Matching ignores case. As a side effect it sets runMode, which SetupMerger reads
			// later.
			switch (mode.ToLower()) //ignoring case
			{
				case "one-shot":
					runMode = RunMode.OneShot;
					validFlag = true;
					break;
				case "continuous":
					runMode = RunMode.Continuous;
					validFlag = true;
					break;
				default:
					validFlag = false;
					break;
			}
			if (!validFlag)
			{
				Console.WriteLine("MVMerge: Invalid mode argument: '{0}'.", mode);
			}
			return validFlag;
		}

		/// <summary>
		/// Are the names of the out files unique?
		/// </summary>
		/// <returns><c>true</c> if this Check Out Filenames is valid; otherwise, <c>false</c>.</returns>
		/// <param name="filenames">Filenames.</param>
		static bool AreOutfilesUnique(List<string> filenames)
		{
			bool bSafe = true;

			// remove all empty fields from our list so we don't compare them.
			int Count = filenames.Count;
			// Walking backwards keeps RemoveAt from shifting entries that are still to be visited.
			for (var i = Count; --i >= 0; )
				if (filenames[i] == "")
				{
					filenames.RemoveAt(i);
					Count--;
				}

			// Each pass removes the first name and compares it with the rest, stopping at the
			// first duplicate. An empty list or a single name counts as unique.
			while (bSafe && filenames.Count > 1)
			{
				string testname = filenames[0];
				filenames.RemoveAt(0);

				foreach (string name in filenames)
				{
					if (name == testname)
					{
						bSafe = false;
						Console.WriteLine("Dilcapture: Duplicate outpute file names are not permitted!");
						break;
					}
				}
			}

			return bSafe;
		}

		#endregion

		/// <summary>
		/// Show App Info and valid commands.
		/// </summary>
		/// <param name="p">OptionSet</param>
		static void ShowHelp (OptionSet p)
		{
			// Version numbers come from the executing assembly and its file version resource.
			Assembly assembly = Assembly.GetExecutingAssembly();
			string version = assembly.GetName().Version.ToString();
			FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
			Console.WriteLine("Assembly = " + assembly.GetName().Name);
			Console.WriteLine("Software Version = " + version);
			Console.WriteLine("File Version = " + fileVersionInfo.FileVersion);
			Console.WriteLine ("Usage: MVMerge [OPTIONS] ");
			Console.WriteLine ();
			Console.WriteLine ("Options:");
			p.WriteOptionDescriptions (Console.Out);
			Console.WriteLine ();
			Console.WriteLine ("Commands: Command Line, Socket");
			Console.WriteLine ("  A, Abort");
			Console.WriteLine ("  P, Pause");
			Console.WriteLine ("  R, Resume");
			Console.WriteLine ("  H, Refresh");
			Console.WriteLine ("  S, GetStatus");
		}
	}

}
