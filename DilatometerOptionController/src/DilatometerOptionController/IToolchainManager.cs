/*
 * Declares the runner that starts toolchains, aborts them by ID and lists running views and
 * baseline toolchains; BasePort and PortRange give the port numbers it works within.
 */
using DilatometerOptionController.Toolchains;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace DilatometerOptionController
{
    interface IToolchainManager
    {
        int BasePort { get; }
        int PortRange { get; }
        void RunToolchain( IToolchain toolchain );
        void AbortToolchain( string toolchainId );
        List<ToolchainStatus> GetListOfRunningViews();
        List<string> GetListOfRunningBaselineToolchains();
    }
}
