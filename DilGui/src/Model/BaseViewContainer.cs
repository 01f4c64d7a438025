/*
 * Holds a view's serialized settings (name, stream start, offset mode and offset) together with
 * run status and file-existence state for display. Because of opt-in serialization, only the
 * members marked with JsonProperty are read from or written to JSON, so RunStatus and
 * DoesViewFileExist stay in memory only. Their setters call RaisePropertyChanged so that display
 * strings built from them can be refreshed.
 */
using System;
using Newtonsoft.Json;
using DilGui.Model.DataContainers;

namespace DilGui.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BaseViewContainer : BaseContainer
    {
        #region Private members
        private string _runStatus;
        private bool _doesViewFileExist;
        #endregion

        #region Json Data Members
        [JsonProperty("Name")]
        public string ViewName { get; set; }

        /// <summary>
        /// Not marked for JSON, so it is never serialized. Setting it notifies both its own name
        /// and StatusDisplayStr, because StatusDisplayStr is computed from it.
        /// </summary>
        public string RunStatus
        {
            get
            {
                return _runStatus;
            }
            set
            {
                _runStatus = value;
                RaisePropertyChanged("RunStatus");
                RaisePropertyChanged("StatusDisplayStr");
            }
        }

        [JsonProperty("Stream Starting At")]
        public string StreamDataAfterThisPoint { get; set; }

        [JsonProperty("Offset Mode")]
        public OffsetMode OffsetMode { get; set; }

        [JsonProperty("Offset")]
        public double Offset { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Appends the status in parentheses only when RunStatus has text: ViewName "Cool" with
        /// RunStatus "Running" gives "Cool (Running...)", while a null or empty status gives just
        /// "Cool".
        /// </summary>
        public string NameAndStatus
        {
            get
            {
                String nameAndStatus = ViewName;
                if (!String.IsNullOrEmpty(RunStatus))
                {
                    nameAndStatus = nameAndStatus + " (" + RunStatus + "...)";
                }
                return nameAndStatus;
            }
        }

        /// <summary>
        /// Never checks for empty input: a null RunStatus concatenates as nothing, so the result is
        /// "...".
        /// </summary>
        public string StatusDisplayStr { get { return RunStatus + "..."; } }

        /// <summary>
        /// Runtime-only flag, not serialized. The setter also notifies the name
        /// "RunningViewsListAndProperties", which is not a member of this class.
        /// </summary>
        public bool DoesViewFileExist
        {
            get
            {
                return _doesViewFileExist;
            }
            set
            {
                _doesViewFileExist = value;
                RaisePropertyChanged("DoesViewFileExist");
                RaisePropertyChanged("RunningViewsListAndProperties");
            }
        }
        #endregion
    }
}
