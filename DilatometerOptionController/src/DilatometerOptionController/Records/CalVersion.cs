using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Globalization;

namespace DilatometerOptionController.Records
{
    /// <summary>
    /// Version entry of a cell calibration file: the serial number of the cell, the date of the version
    /// and the relative path of its file.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    internal class CalVersion
    {   
        #region Constructors
        public CalVersion() {}
        public CalVersion(string path, DilatometerOptionController.IO.Project.IDilatometerOptionFileIO optionIO)
        { 
            // The grandparent folder gives the serial number. Example:
            // ...\S1\versions\cal_current.cfg gives SerialNumber S1 and FilePath
            // S1\versions\cal_current.cfg.
            SerialNumber = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(path)));
            FilePath = Path.Combine(SerialNumber, "versions", Path.GetFileName(path));
            
            var fileName = Path.GetFileNameWithoutExtension(path);
            if (fileName != null)
            {
                // Keeps the text after the last underscore. With no underscore the whole name is
                // kept.
                fileName = fileName.Remove(0, fileName.LastIndexOf("_", StringComparison.Ordinal) + 1);
                var enUsCulture = CultureInfo.InvariantCulture;

                // A suffix containing "current" carries no timestamp, so the date comes from the
                // file's Date entry, or the present time if that entry is missing.
                if (fileName.Contains("current"))
                {
                    using (var reader = optionIO.file.OpenText(path).StreamReaderInstance)
                    {
                        var seri = new JsonSerializer();
                        var result = (Dictionary<string, object>)seri.Deserialize(reader, typeof(Dictionary<string, object>));
                        if (result.ContainsKey("Date"))
                            VersionDate = (DateTime) result["Date"];
                        else
                            VersionDate = optionIO.dateTime.Now.DateTimeInstance;
                    }
                }
                else
                    VersionDate = optionIO.dateTime.ParseExact(fileName, "yyyyMMdd-HHmmss", enUsCulture).DateTimeInstance;
            }
        }
        #endregion // Constructors

        #region members

        // JsonProperties decorations tell the Json serializer and deserializer to use the 
        // variable names found in the file when writing a new file
        [JsonProperty("Serial Number")]
        public string SerialNumber { get; set; }

        [JsonProperty("Version Date")]
        public DateTime VersionDate { get; set; }

        [JsonProperty("File Path")]
        public string FilePath { get; set; }

        #endregion //members
    }
}
