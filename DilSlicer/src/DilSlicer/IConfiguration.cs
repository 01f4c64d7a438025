/*
 * Declares a configuration holding a view name, a list of scans and string key-value run settings.
 */
using System.Collections.Generic;

namespace DilSlicer
{
    public interface IConfiguration
    {
        string ViewName { get; set; }
        List<Scan> ScanList { get; set; }
        Dictionary<string, string> RunConfigList { get; set; }
    }
}
