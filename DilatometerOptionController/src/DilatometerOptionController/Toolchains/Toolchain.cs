/*
 * Runs an ordered chain of widget processes as one unit, where the last widget added produces the
 * chain's output file. Callers add widgets, set BasePort and PortBlockSize, then call Start, which
 * launches the widgets in insertion order and gives each a port based on where the previous one
 * ended. Abort, Pause, Resume and Refresh go to every widget in that same order, while IsRunning,
 * IsProcessingComplete and Status poll the widget processes. The widgets list is the only state
 * these members share, and nothing here ever removes from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace DilatometerOptionController.Toolchains
{
    class Toolchain : IToolchain
    {
        /// <summary>
        /// Kept in insertion order; Start treats the last entry as the output stage and assigns
        /// ports front to back.
        /// </summary>
        private readonly List<IWidgetComm> widgets = new List<IWidgetComm>();

        //! Provide a constructor with fields that can be set explicitly or from the DependencyInjection factory.
        public Toolchain()
        {
        }

        public string toolchainId { get; set; }
        public string OutputPath { get; set; }
        public ToolchainType Type { get; set; }
        public bool IsStreaming { get; set; }

        /// <summary>
        /// All Widgets in a Toolchain must be in the same UseMode Continuous/Finite.
        /// </summary>
        public WidgetUseMode UseMode
        {
            // Has no getter and reaches only widgets already added; widgets added afterwards keep
            // the mode they were built with.
            set
            {
                foreach (IWidgetComm widget in widgets)
                {
                    widget.mode = value;
                }
            }
        }

        public void AddWidget(IWidgetComm widget)
        {
            widgets.Add(widget);
        }

        public void Start()
        {
            int port = BasePort;
            int portBlockSize = PortBlockSize;

            // A non-empty OutputPath overrides the last widget's output file; otherwise the
            // property is filled from that widget, so after this block both agree. With no
            // widgets, indexing the last element throws ArgumentOutOfRangeException.
            if (!string.IsNullOrEmpty(OutputPath))
            {
                widgets[widgets.Count - 1].OutputFilePath = this.OutputPath;
            }
            else
            {
                OutputPath = widgets[widgets.Count - 1].OutputFilePath;
            }

            // remove file if it already exists to prevent async copying issue while a Toolchain is restarted
            foreach (IWidgetComm widget in widgets)
            {
                if (File.Exists(widget.OutputFilePath)) File.Delete(widget.OutputFilePath);
            }

            foreach (IWidgetComm widget in widgets)
            {
                // This is reached with zero or less when PortBlockSize is not positive, or when a
                // previous widget ends up reporting a Port below the port it was given (see the
                // recomputation at the end of the loop).
                if (portBlockSize <= 0)
                {
                    throw new Exception();
                }

                widget.Port = port;
                widget.PortBlockSize = portBlockSize;

                widget.Start();

                int counter = 0;
                // Polls every 500 ms and gives up after the 31st sleep (about 15.5 s). It raises
                // no error and moves on to the next widget.
                while (!widget.IsProcessRunning())
                {
                    Thread.Sleep(500);
                    counter++;
                    if (counter > 30)
                    {
                        break;
                    }
                }

                // The next widget starts one past the port this widget reports after Start, and
                // its block size is this widget's span plus one. Example: a widget given 32000
                // that still reports 32000 makes the next widget start at 32001 with block size 1.
                portBlockSize = widget.Port - port + 1;
                port = widget.Port + 1;
            }
        }

        private static readonly int ABORT_TIMEOUT_MS = 5000;

        /// <summary>
        /// Attempt to abort each widget in the list a 
        /// TimeoutException if a widget blocks the abort
        /// </summary>
        public void Abort()
        {
            var failedWidgets = new List<string>();
            Stopwatch timer;
            int attempt;
            foreach (var widget in widgets)
            {
                widget.Abort();
                timer = new Stopwatch();
                timer.Start();

                attempt = 0;
                // Polls without sleeping. After 5 s a second Abort is sent once; the timer keeps
                // running, so the next poll that still finds the process alive records the widget
                // as failed and moves on.
                while (widget.IsProcessRunning())
                {
                    if (timer.ElapsedMilliseconds > ABORT_TIMEOUT_MS)
                    {
                        if (attempt == 0)
                        {
                            widget.Abort();
                            attempt++;
                        }
                        else
                        {
                            failedWidgets.Add(widget.GetType().ToString());
                            break;
                        }
                    }
                }
            }

            // Every widget gets its abort attempt before this throws. Only the count of failures
            // is used, and the message names the toolchain, not the widgets.
            if (failedWidgets.Count > 0)
                throw new TimeoutException("Timed out on attempted abort of widget in toolchain: " + toolchainId + ".");
        }

        public void Pause()
        {
            foreach (var widget in widgets)
                widget.Pause();
        }

        public void Resume()
        {
            foreach (var widget in widgets)
                widget.Resume();
        }

        public void Refresh()
        {
            foreach (var widget in widgets)
                widget.Refresh();
        }

        public string Status()
        {
            var status = "";
            // Reflects only the first widget; an empty list or a null status gives an empty
            // string.
            if (widgets.Count > 0)
                status = widgets[0].GetStatus()?.pipelineStatus.ToString() ?? "";

            return status;
        }

        public bool IsRunning
        {
            get
            {
                return widgets.Any(w => w.IsProcessRunning());
            }
        }


        /// <summary>
        /// Check if all widgets with AcquisitionStatus are finished ready to clear
        /// </summary>
        public bool IsProcessingComplete
        {
            get
            {
                // A streaming chain is never reported complete. Otherwise, widgets whose process
                // has stopped or whose status is null are skipped, so a chain with no widgets or
                // with all widgets stopped counts as complete; any running widget that is not
                // tracking makes it incomplete.
                if (IsStreaming)
                    return false;
                else
                {
                    bool isComplete = true;
                    foreach (var widget in widgets)
                    {
                        if (widget.IsProcessRunning())
                        {
                            var status = widget.GetStatus();
                            if (status == null)
                            { continue; }

                            if (status.pipelineStatus != AcquisitionStatus.CaptureStatus.tracking)
                            {
                                isComplete = false;
                                break;
                            }
                        }
                    }

                    return isComplete;
                }
            }
        }


        public int BasePort { get; set; }

        public int PortBlockSize { get; set; }

        public List<int> PortList
        {
            get
            {
                List<int> ports = new List<int>();
                foreach (var widget in widgets)
                {
                    // Reads each widget's current Port, so after Start this lists the ports the
                    // widgets settled on, in insertion order.
                    ports.Add(widget.Port);
                }

                return ports;
            }
        }
    }
}
