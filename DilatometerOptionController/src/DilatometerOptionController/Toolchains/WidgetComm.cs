/*
 * Drives an external capture process and talks to it over a socket. WidgetBuilder fills in a
 * widget's paths and mode, and WidgetProvider supplies a WidgetComm whose platform follows the
 * instrument type. WidgetComm.Start builds a command line, launches the process, and moves the
 * port up each time a launch exits. Later commands go through SendCommand, which connects on first
 * use and serializes calls with a lock, and GetStatus turns the JSON reply to "GetStatus" into an
 * AcquisitionStatus. SimWidget answers the same interface from in-memory flags, and
 * WidgetProcessWrapper launches a process that reports startup over an anonymous pipe.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace DilatometerOptionController.Toolchains {
    class WidgetComm : IWidgetComm {
        private readonly object sync = new object();
        private readonly ISocketClient socketClient;
        private readonly IProcessWrapper widget;
        private bool socketConnectionEstablished;

        public WidgetComm(ISocketClient _socketClient, IProcessWrapper process) {
            socketClient = _socketClient;
            widget = process;

            // Port 0 goes through the property to the socket client. The single empty input and
            // empty output and config paths make CreateArglist leave those options out until a
            // builder sets them.
            this.Port = 0;
            this.WidgetPath = "DilCapture.exe";
            this.InputFilePaths = new List<string> { "" };
            this.OutputFilePath = "";
            this.ConfigFilePath = "";
            this.ErrOutFilePath = "dc_err.txt";
            this.CmdDumpOutFilePath = "dc_dmp.txt";
            this.mode = WidgetUseMode.continuous;
            this.platform = WidgetPlatform.none;
            this.AdditionalArgs = "";
        }

        public string CmdDumpOutFilePath { get; set; }

        /// <summary>
        /// Reads and writes go straight to the socket client, so each port change in Start also
        /// changes the port Connect will use.
        /// </summary>
        public int Port { get => socketClient.Port; set => socketClient.Port = value; }
        public int PortBlockSize { get; set; }
        public string WidgetPath { get; set; }
        public List<string> InputFilePaths { get; set; }
        public string OutputFilePath { get; set; }
        public string ConfigFilePath { get; set; }
        public string ErrOutFilePath { get; set; }
        public WidgetPlatform platform { get; set; }
        public WidgetUseMode mode { get; set; }
        public string AdditionalArgs { get; set; }

        public void Start() {
            widget.StartInfo.UseShellExecute = false;
            widget.StartInfo.CreateNoWindow = true;
            widget.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            widget.StartInfo.FileName = this.WidgetPath;
            // end is fixed from the starting port. With Port 5000 and PortBlockSize 3, the loop
            // tries 5000 through 5003, and if every launch exits it stops with Port at 5004.
            int end = Port + PortBlockSize;
            widget.StartInfo.Arguments = CreateArglist();
            widget.Start();
            // A process that has already exited right after Start counts as a failed launch. The
            // arguments are rebuilt so the next try carries the new -port value.
            while (widget.HasExited) {
                Port += 1;
                if (Port > end) {
                    break;
                }
                widget.StartInfo.Arguments = CreateArglist();
                widget.Start();
            }
            socketClient.Port = Port;
        }

        public void Abort() {
            SendCommand("Abort");
        }

        public void Pause() {
            SendCommand("Pause");
        }

        public void Resume() {
            SendCommand("Resume");
        }

        public void Refresh() {
            SendCommand("Refresh");
        }

        public AcquisitionStatus GetStatus() {
            AcquisitionStatus result = GetWidgetStatus();

            Stopwatch watch = new Stopwatch();
            watch.Start();
            // Retries while there is no parsed reply or no timestamp yet, sleeping 50 ms between
            // polls and giving up once more than 300 ms have passed. The result can therefore
            // still be null or carry timestamp -1.
            while (result == null || result.timestamp == -1) {
                result = GetWidgetStatus();
                if (watch.ElapsedMilliseconds > 300) {
                    break;
                }
                Thread.Sleep(50);
            }
            return result;
        }

        public AcquisitionStatus GetWidgetStatus() {
            AcquisitionStatus result = new AcquisitionStatus();
            string s = SendCommand("GetStatus");
            Dictionary<string, object> jsonValues = new Dictionary<string, object>();
            try {
                jsonValues = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
                // An empty reply or a literal JSON null deserializes to null, which returns the
                // default status with timestamp -1.
                if (jsonValues == null)
                    return result;
                // Missing keys leave the defaults in place. A value that cannot be converted, or a
                // status that is not a string, throws and ends in the catch.
                if (jsonValues.ContainsKey("last_timestamp")) {
                    result.timestamp = Convert.ToDouble(jsonValues["last_timestamp"]);
                }
                if (jsonValues.ContainsKey("acquisition_status")) {
                    // When TryParse fails, it writes default(CaptureStatus), which is starting_up,
                    // not unknown.
                    Enum.TryParse<AcquisitionStatus.CaptureStatus>((string)jsonValues["acquisition_status"], out result.status);
                }
                if (jsonValues.ContainsKey("pipeline_status")) {
                    Enum.TryParse<AcquisitionStatus.CaptureStatus>((string)jsonValues["pipeline_status"], out result.pipelineStatus);
                }
            }
            catch (Exception) {
                result = null; // No valid result, this is just to make it more evident on the calling side that something went wrong.
            }

            return result;
        }

        public bool IsProcessRunning() {
            return (widget != null) ? !this.widget.HasExited : false;
        }

        public string SendCommand(string command) {
            string s = "";
            // The lock serializes commands on one socket, so a reply cannot interleave with
            // another caller's command.
            lock (sync) {
                // The flag is set only after Connect returns, so if Connect throws, the next
                // command tries to connect again.
                if (!socketConnectionEstablished) {
                    socketClient.Connect();
                    socketConnectionEstablished = true;
                }
                s = socketClient.WriteLine(command);
            }

            return s;
        }

        #region Private Members

        /// <summary>
        /// With Port 5000, one input "a.dat", config "c.cfg", the default error and dump paths,
        /// platform ppms and mode continuous, this builds -port=5000 -input="a.dat" -c="c.cfg"
        /// -errorLog="dc_err.txt" -d="dc_dmp.txt" -platform=ppms -mode="continuous" -noPrompt,
        /// followed by AdditionalArgs.
        /// </summary>
        private string CreateArglist() {
            string arglist = "";
            if (Port > 0)
                arglist += "-port=" + Port + " ";

            if (InputFilePaths.Count == 1) {
                if (InputFilePaths[0] != "")
                    arglist += "-input=\"" + InputFilePaths[0] + "\" ";
            }
            else {
                // With several inputs, they are numbered -input1, -input2 and so on by list
                // position. An empty entry is skipped without renumbering the ones after it.
                for (int i = 1; i <= InputFilePaths.Count; i++) {
                    if (InputFilePaths[i - 1] != "")
                        arglist += "-input" + i + "=\"" + InputFilePaths[i - 1] + "\" ";
                }
            }

            if (OutputFilePath != "")
                arglist += "-output=\"" + OutputFilePath + "\" ";
            if (ConfigFilePath != "")
                arglist += "-c=\"" + ConfigFilePath + "\" ";
            if (ErrOutFilePath != "")
                arglist += "-errorLog=\"" + ErrOutFilePath + "\" ";
            if (CmdDumpOutFilePath != "")
                arglist += "-d=\"" + CmdDumpOutFilePath + "\" ";
            if (platform != WidgetPlatform.none)
                arglist += "-platform=" + platform + " ";
            // Underscores in the mode name are sent as hyphens, so a value named a_b goes out as
            // "a-b".
            if (mode != WidgetUseMode.none)
                arglist += "-mode=\"" + mode.ToString().Replace("_", "-") + "\" ";
            arglist += "-noPrompt ";
            // Every option ends with a space, so AdditionalArgs is appended as a separate token.
            arglist += AdditionalArgs;

            return arglist;
        }

        #endregion
    }

    class SimWidget : IWidgetComm {
        BRIRIREX.Logger.Interfaces.ITimestampProvider tsProvider;
        private bool processRunning = false;
        private bool paused = false;
        public int Port { get; set; }
        public int PortBlockSize { get; set; }
        public List<string> InputFilePaths { get; set; }
        public string OutputFilePath { get; set; }
        public string ConfigFilePath { get; set; }
        public string ErrOutFilePath { get; set; }
        public WidgetPlatform platform { get; set; }
        public WidgetUseMode mode { get; set; }
        public string WidgetPath { get; set; }
        public string CmdDumpOutFilePath { get; set; }
        public string AdditionalArgs { get; set; }

        public SimWidget( BRIRIREX.Logger.Interfaces.ITimestampProvider tsProvider) {
            this.tsProvider = tsProvider;
        }

        /// <summary>
        /// The flags stand in for process state. Before Start, the status is pending; after Start,
        /// it is paused or running according to Pause and Resume.
        /// </summary>
        public void Start() {
            processRunning = true;
        }

        public void Abort() {
            // Clearing paused as well means a later Start reports running, not paused.
            processRunning = false;
            paused = false;
        }

        public void Pause() {
            paused = true;
        }

        public void Resume() {
            paused = false;
        }

        public void Refresh() {
        }

        public string SendCommand(string command) {
            return "";
        }

        public AcquisitionStatus GetStatus() {
            AcquisitionStatus result = new AcquisitionStatus();
            // The timestamp comes from the provider, not from a reply, so there is no -1 retry
            // path here.
            result.timestamp = tsProvider.GetTime();
            if (!processRunning)
                result.status = DilatometerOptionController.Toolchains.AcquisitionStatus.CaptureStatus.pending;
            else {
                if (paused)
                    result.status = DilatometerOptionController.Toolchains.AcquisitionStatus.CaptureStatus.paused;
                else
                    result.status = DilatometerOptionController.Toolchains.AcquisitionStatus.CaptureStatus.running;
            }
            return result;
        }

        public bool IsProcessRunning() {
            return processRunning;
        }
    }

    class WidgetBuilder : IWidgetBuilder {
        private readonly Func<IWidgetComm> widgetFactory;

        public WidgetBuilder(Func<IWidgetComm> _widgetFactory) {
            this.widgetFactory = _widgetFactory;
        }

        /// <summary>
        /// Wraps the single input in a one-element list and uses the list overload.
        /// </summary>
        public IWidgetComm Construct(String id, string widgetPath, string basePath, string inputPath, string outputPath, string configFileName, WidgetUseMode mode = WidgetUseMode.continuous) {
            var inputPaths = new List<string>() { inputPath };
            return Construct(id, widgetPath, basePath, inputPaths, outputPath, configFileName, mode);
        }

        public IWidgetComm Construct(String id, string widgetPath, string basePath, List<string> inputPaths, string outputPath, string configFileName, WidgetUseMode mode = WidgetUseMode.continuous) {
            IWidgetComm widget = widgetFactory();
            widget.WidgetPath = widgetPath;
            widget.InputFilePaths = inputPaths;
            widget.OutputFilePath = outputPath;
            // Config, dump and error files all live under basePath, and id keeps widgets apart.
            // For example, id "v1" gives v1_cmdDmp.txt and v1_err.txt there. Port, PortBlockSize
            // and platform are left for the caller.
            widget.ConfigFilePath = Path.Combine(basePath, configFileName);
            widget.CmdDumpOutFilePath = Path.Combine(basePath, id + "_cmdDmp.txt");
            widget.ErrOutFilePath = Path.Combine(basePath, id + "_err.txt");
            widget.mode = mode;
            return widget;
        }
    }

    class WidgetProcessWrapper : ProcessWrapper {
        const long startupTimeout_ms = 5000;

        public override bool Start() {
            bool result;
            using (AnonymousPipeServerStream pipeServer =
                    new AnonymousPipeServerStream(PipeDirection.In, HandleInheritability.Inheritable)) {

                // Pass the client process a handle to the server.
                process.StartInfo.Arguments += "-pipeId=\"" + pipeServer.GetClientHandleAsString() + "\" ";
                result = process.Start();

                if (result) {
                    // Releasing the parent's copy of the client handle after launch means the read
                    // end sees end of stream once the child closes its end.
                    pipeServer.DisposeLocalCopyOfClientHandle();
                    result = WaitForStartComplete(pipeServer);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads lines until one starts with "Startup Complete" or the pipe ends. It returns false
        /// when more than 5000 ms have passed, also while a read still waits for a line.
        /// </summary>
        private bool WaitForStartComplete(AnonymousPipeServerStream pipeServer) {
            bool result = true;
            using (StreamReader sr = new StreamReader(pipeServer)) {
                string temp;
                Stopwatch watch = new Stopwatch();
                watch.Start();

                do {
                    var read = sr.ReadLineAsync();
                    // Each read waits only for the time left from the 5000 ms budget, clamped at
                    // zero; after 4200 ms, the next read waits at most 800 ms.
                    bool readDone = read.Wait(TimeSpan.FromMilliseconds(Math.Max(0, startupTimeout_ms - watch.ElapsedMilliseconds)));
                    temp = readDone ? read.Result : null;
                    if (watch.ElapsedMilliseconds > startupTimeout_ms || !readDone)
                        result = false;
                }
                while (temp != null && result && !temp.StartsWith("Startup Complete"));
            }
            return result;
        }

    }

    class WidgetProvider : IWidgetProvider {
        WidgetPlatform platform;
        /// <summary>
        /// MPMS3_SVSM and PPMS both map to ppms. Any other type maps to none, and CreateArglist
        /// then omits -platform.
        /// </summary>
        public WidgetProvider(QuantumDesign.QDInstrument.QDInstrumentBase.QDInstrumentType instrumentType) {
            switch (instrumentType) {
                case QuantumDesign.QDInstrument.QDInstrumentBase.QDInstrumentType.VersaLab:
                    platform = WidgetPlatform.versalab;
                    break;
                case QuantumDesign.QDInstrument.QDInstrumentBase.QDInstrumentType.MPMS3_SVSM:
                case QuantumDesign.QDInstrument.QDInstrumentBase.QDInstrumentType.PPMS:
                    platform = WidgetPlatform.ppms;
                    break;
                case QuantumDesign.QDInstrument.QDInstrumentBase.QDInstrumentType.DynaCool:
                    platform = WidgetPlatform.dynacool;
                    break;
                default:
                    platform = WidgetPlatform.none;
                    break;
            }
        }

        public IWidgetComm ProvideWidget() {
            // Each call creates a new WidgetComm with its own socket client and process wrapper.
            // platform is set after the constructor, which would otherwise leave it at none.
            return new WidgetComm(new SocketClient(), new ProcessWrapper()) { platform = platform };
        }
    }
}
