using DilatometerOptionController.Records;
using SystemWrapper.IO;
using System.Collections.Generic;
using System.IO;

namespace DilatometerOptionController.IO.Project
{
    /// <summary>
    /// Probe calibrations live under Calibrations/Probes. There is one directory per serial number,
    /// each holding a versions folder of .cfg files.
    /// </summary>
    class ProbesFolder : Folder, IProbesFolder
    {
        public ProbesFolder(string basePath, IDirectoryWrap directory, IFileWrap file) : base(directory, file)
        {
            folderPath = Path.Combine(basePath, "Calibrations", "Probes");
            if (!directory.Exists(folderPath))
                throw new DirectoryNotFoundException(@"Probe Calibration folder '" + folderPath + @"' does not exist.");
        }

        /// <summary>
        /// Returns null when no file matches. Keys are relative, for example
        /// ID1/versions/calibration_0.cfg.
        /// </summary>
        public new ProbeCalibration GetRecord(string key)
        {
            ProbeCalibration cal = null;
            if (this.HasRecord(key))
            {
                cal = ProbeCalibration.Deserialize(GetFullPath(key));
            }
            return cal;
        }
        public new void SetRecord(ProbeCalibration rec)
        {
            // Always targets calibration_current.cfg in the versions folder named by the serial
            // number.
            rec.Serialize(Path.Combine(folderPath, rec.serialNumber, "versions", "calibration_current.cfg"));
        }

        /// <summary>
        /// Retrieves list of probe calibration keys
        /// </summary>
        /// <returns>List of probe calibration keys</returns>
        public override IList<string> GetKeys()
        {
            // Retrieves directories/CalibrationIDs/Versions under Root\Calibrations\Probes\
            var calibrationDirectories = new List<string>(directory.GetDirectories(folderPath));
            // Takes every file in each versions folder. GetKeys(string) takes only .cfg files.
            var calibrationKeys = new List<string>();

            // Loops through CalibrationIDs
            foreach (var calDir in calibrationDirectories)
            {
                // Retrieves cfg files within each folders versions folder, appends it to the calibration name
                // i.e ID1\versions\calibration_0.cfg
                var files = new List<string>(directory.GetFiles(Path.Combine(calDir, "versions")));
                foreach (var fil in files)
                {
                    var fileName = Path.GetFileName(fil);
                    // Two directory levels above the file is the calibration directory, and its
                    // name starts the key.
                    var folderName = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(fil)));
                    calibrationKeys.Add(Path.Combine(folderName, "versions", fileName));
                }
            }
            return calibrationKeys;
        }

        /// <summary>
        /// Retrieves list of CalibrationID list with respect to CalibrationID
        /// </summary>
        /// <returns>List of calibration ID keys eg: "ID\versions\calibration_0.cfg"</returns>
        public IList<string> GetKeys(string CalibrationID)
        {
            // Keys have the same relative form as GetKeys(), so they can be passed to GetRecord.
            var files = new List<string>(directory.GetFiles(Path.Combine(folderPath, CalibrationID, "versions"), "*.cfg"));
            var versions = new List<string>();
            foreach (var fil in files)
            {
                versions.Add(Path.Combine(CalibrationID, "versions", Path.GetFileName(fil)));
            }

            return versions;
        }

        /// <summary>
        /// Retrieves a calibration id 
        /// </summary>
        /// <param name="calID">calibration id to check</param>
        /// <returns>returns true if it exists</returns>
        public bool HasCalibration(string calID)
        {
            // Checks only that the calibration's directory exists, not that any version file does.
            return directory.Exists(Path.Combine(folderPath, calID));
        }

        /// <summary>
        /// Retrieves all the calibration IDs
        /// </summary>
        /// <returns>List of calibration ID</returns>
        public IList<string> GetCalibrations()
        {
            // Bare directory names, one per calibration.
            var calDirectories = new List<string>(directory.GetDirectories(folderPath));

            var calibrations = new List<string>();
            foreach (var dir in calDirectories)
            {
                calibrations.Add(Path.GetFileName(dir));
            }

            return calibrations;
        }
    }
}
