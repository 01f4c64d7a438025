/*
 * Reads and writes sample and cell property records in a project's samplecellproperties folder,
 * and throws at construction if that folder is missing. A lookup returns null when the key has no
 * file.
 */
using System.IO;
using SystemWrapper.IO;
using DilatometerOptionController.Records;

namespace DilatometerOptionController.IO.Project
{
    class SampleCellFolder : Folder, ISampleCellFolder
    {
        public SampleCellFolder(string projectPath, IDirectoryWrap directory, IFileWrap file)
            : base(directory, file)
        {
            folderPath = Path.Combine(projectPath, "samplecellproperties");
            if (!directory.Exists(folderPath))
                throw new DirectoryNotFoundException(@"Sample and Cell folder '" + folderPath + @"' does not exist.");
        }

        public new SampleCellProperties GetRecord(string key)
        {
            SampleCellProperties sampleAndCell = null;
            if (this.HasRecord(key))
            {
                sampleAndCell = SampleCellProperties.Deserialize(GetFullPath(key));
            }
            return sampleAndCell;
        }

        public new void SetRecord(SampleCellProperties rec)
        {
            // Only the folder path is passed, which leaves the file name to the record's
            // Serialize.
            rec.Serialize(folderPath);
        }

    }
}
