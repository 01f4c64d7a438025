/*
 * Declares a toolchain that holds widgets added one at a time. It is controlled by start, pause,
 * resume, refresh and abort, and works from a base port and a port block size.
 */
using System;
using System.Collections.Generic;

namespace DilatometerOptionController.Toolchains
{
    interface IToolchain
    {
        string toolchainId { get; set; }
        string OutputPath { get; set; }
        ToolchainType Type { get; set; }
        /// <summary>
        /// Write-only, so a toolchain's widget mode can be set but not read back through this
        /// interface.
        /// </summary>
        WidgetUseMode UseMode { set; }
        bool IsRunning { get; }
        int BasePort { get; set; }
        int PortBlockSize { get; set; }
        List<int> PortList { get; }
        bool IsProcessingComplete { get; }
        bool IsStreaming { get; set; }

        void AddWidget( IWidgetComm widget);

        void Start();
        void Abort();
        void Pause();
        void Resume();
        void Refresh();
        string Status();
    }
}
