/*
 * Wraps a System.Diagnostics process, exposing its start settings, exit state and Start call.
 */
using System.Diagnostics;

namespace DilatometerOptionController.Toolchains
{
    public interface IProcessWrapper
    {
        ProcessStartInfo StartInfo { get; }
        bool HasExited { get; }
        bool Start();
    }
}
