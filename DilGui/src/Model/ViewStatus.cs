/*
 * Holds a view's path and raw status read from JSON and turns the raw status into a short display
 * label.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace DilGui.Model
{
    /// <summary>
    /// Opt-in serialization means only the two attributed properties go to JSON; Status and
    /// StatusDisplayStr are computed and skipped.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ViewStatus
    {
        [JsonProperty("ViewPath")]
        public string ViewPath { get; set; }
        [JsonProperty("Status")]
        public string FullStatus { get; set; }
        
        /// <summary>
        /// Uses the part after the last '.', compared in upper case. For example, "Module.TRACKING"
        /// gives "Streaming". A string without a dot is used whole, unrecognised words give
        /// "Unknown", and a null or empty status gives an empty string.
        /// </summary>
        public string Status 
        {
            get
            {    
                if (string.IsNullOrEmpty(FullStatus)) { return ""; }
                char[] delim = { '.' };
                //remove prepended ModuleName to Status
                string[] statusComponents = FullStatus.Split(delim);
                string status = statusComponents.Last<string>();
                string displayStat = "";
                switch (status.ToUpper())
                {
                    case "STARTING_UP":
                        displayStat = "Starting";
                        break;
                    case "LAGGING":
                        displayStat = "Backlog Processing";
                        break;
                    case "TRACKING":
                    case "RUNNING":
                        displayStat = "Streaming";
                        break;
                    case "PAUSED":
                        displayStat = "Paused";
                        break;
                    case "COMPLETE":
                    case "IDLE":
                        displayStat = "Idle";
                        break;
                    default:
                        displayStat = "Unknown";
                        break;
                }
                return displayStat;
            }
        }

        /// <summary>
        /// An empty Status still yields "...".
        /// </summary>
        public string StatusDisplayStr { get { return Status + "..."; } }
    }
}
