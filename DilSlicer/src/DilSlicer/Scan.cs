/*
 * Holds one scan read from JSON: optional start and end values and header key-value pairs.
 * HeaderHasBeenOutput starts false, and callers can set it, through IScan as well, to mark the
 * header as written.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DilSlicer
{
    public interface IScan
    {
        Dictionary<string, string> ScanHeader { get; }

        double? ScanStart { get; }

        double? ScanEnd { get; }

        bool HeaderHasBeenOutput { get; set; }
    }

    public class Scan : IScan
    {
        [JsonProperty("scan_start")]
        public double? ScanStart { get; set; }

        [JsonProperty("scan_end")]
        public double? ScanEnd { get; set; }

        [JsonProperty("scan_header")]
        public Dictionary<string, string> ScanHeader { get; set; }

        public Scan()
        {
            HeaderHasBeenOutput = false;
        }

        public bool HeaderHasBeenOutput { get; set; }
    }
}
