/*
 * Manages cell calibration records under Calibrations\Cells, where each calibration ID is a
 * subfolder holding a versions folder of .cfg files. Keys are relative paths of the form
 * ID\versions\file, which Folder.GetFullPath joins onto the folder path for existence checks and
 * deserialization. Writes always go to calibration_current.cfg in the record's serial-number
 * folder. The listing methods return every version of every calibration, the versions of one
 * calibration, or just the calibration IDs.
 */
using DilatometerOptionController.Records;
using SystemWrapper.IO;
using System.Collections.Generic;
using System.IO;

namespace DilatometerOptionController.IO.Project
{
    class CellsFolder : Folder, ICellsFolder
    {
        public CellsFolder(string basePath, IDirectoryWrap directory, IFileWrap file) : base(directory, file)
        {
            folderPath = Path.Combine(basePath, "Calibrations", "Cells");
            if (!directory.Exists(folderPath))
                throw new DirectoryNotFoundException(@"Cell Calibration folder '" + folderPath + @"' does not exist.");
        }

        public bool HasCalibration(string calID)
        {
            return directory.Exists(Path.Combine(folderPath, calID));
        }
        public new CellCalibration GetRecord(string key)
        {
            // Stays null when the key has no file, so callers must check the result.
            CellCalibration cal = null;
            if (this.HasRecord(key))
            {
                cal = CellCalibration.Deserialize(GetFullPath(key));
            }
            return cal;
        }

        public new void SetRecord(CellCalibration rec)
        {
            // The serialNumber becomes the folder name, so it has to match the ID used in keys for
            // the record to be read back.
            rec.Serialize(Path.Combine(folderPath, rec.serialNumber, "versions", "calibration_current.cfg"));
        }

        /// <summary>
        /// Retrieves list of cell calibration keys
        /// </summary>
        /// <returns>List of cell calibration keys</returns>
        public override IList<string> GetKeys()
        {
            // Retrieves directories/CalibrationIDs under Root\Calibrations\Cells\
            var calibrationDirectories = new List<string>(directory.GetDirectories(folderPath));
            var calibrationKeys = new List<string>();

            foreach (var calDir in calibrationDirectories)
            {
                // Retrieves cfg files within each folders versions folder, appends it to the calibration name
                // i.e ID1\versions\calibration_0.cfg
                var files = new List<string>(directory.GetFiles(Path.Combine(calDir, "versions")));
                foreach (var fil in files)
                {
                    var fileName = Path.GetFileName(fil);
                    // Two GetDirectoryName steps climb from the file to its calibration folder:
                    // Cells\ID1\versions\calibration_0.cfg gives ID1, which produces the key
                    // ID1\versions\calibration_0.cfg.
                    var folderName = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(fil)));
                    calibrationKeys.Add(Path.Combine(folderName, "versions", fileName));
                }
            }
            return calibrationKeys;
        }

        /// <summary>
        /// Retrieves list of versions list based on calibrationID
        /// </summary>
        /// <returns>List of cell versions keys</returns>
        public IList<string> GetKeys(string CalibrationID)
        {
            var files = new List<string>(directory.GetFiles(Path.Combine(folderPath, CalibrationID, "versions"), "*.cfg"));
            var versions = new List<string>();
            foreach (var fil in files)
            {
                versions.Add(Path.Combine(CalibrationID, "versions", Path.GetFileName(fil)));
            }

            return versions;
        }

        /// <summary>
        /// Retrieves list of calibrations
        /// </summary>
        /// <returns>List of cell calibrations names</returns>
        public IList<string> GetCalibrations()
        {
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
