/*
 * Declares a scan with optional start and end values and string key-value header entries.
 */
using System.Collections.Generic;

namespace DilSlicer
{
    public interface IScan
    {
        double? ScanStart { get; set; }
        double? ScanEnd { get; set; }
        Dictionary<string, string> ScanHeader { get; set; }
    }
}
