/*
 * Declares the controller for one widget. Its paths, port, platform and mode are set through
 * properties, and it is driven by start, pause, resume, refresh, abort or raw commands, with
 * status and process checks.
 */
using DilatometerOptionController.Records;
using System.Collections.Generic;

namespace DilatometerOptionController.Toolchains
{
    interface IWidgetComm
    {
        int Port { get; set; }
        /// <summary>
        /// PortBlockSize and InputFilePaths are write-only; they can be set but not read back
        /// through this interface.
        /// </summary>
        int PortBlockSize { set; }
        List<string> InputFilePaths { set; }
        string OutputFilePath { get; set; }
        string ConfigFilePath { get; set; }
        string ErrOutFilePath { get; set; }
        WidgetPlatform platform { get; set; }
        WidgetUseMode mode { get; set; }
        string WidgetPath { get; set; }
        string CmdDumpOutFilePath { get; set; }
        string AdditionalArgs { get; set; }

        void Start();  // compound operation create the json, start the C++
        void Abort();
        void Pause();
        void Resume();
        void Refresh();
        string SendCommand(string command);
        AcquisitionStatus GetStatus();
        bool IsProcessRunning();
    }
}
