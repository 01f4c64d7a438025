/*
 * Reads and writes measurement region records in a project's regions folder, which must already
 * exist at construction. A lookup returns null for an absent key. Saving hands the record the
 * folder path, not a file path, so the record's Serialize decides the file name.
 */
using System.IO;
using SystemWrapper.IO;
using DilatometerOptionController.Records;

namespace DilatometerOptionController.IO.Project
{
    class RegionFolder : Folder, IRegionFolder
    {
        public RegionFolder(string projectPath, IDirectoryWrap directory, IFileWrap file)
            : base(directory, file)
        {
            folderPath = Path.Combine(projectPath, "regions");
            if (!directory.Exists(folderPath))
                throw new DirectoryNotFoundException(@"Measure Region folder '" + folderPath + @"' does not exist.");
        }

        public new MeasurementRegion GetRecord(string key)
        {
            MeasurementRegion region = null;
            if (this.HasRecord(key))
            {
                region = MeasurementRegion.Deserialize(GetFullPath(key));
            }
            return region;
        }
        public new void SetRecord(MeasurementRegion rec)
        {
            rec.Serialize(folderPath);
        }
    }
}
