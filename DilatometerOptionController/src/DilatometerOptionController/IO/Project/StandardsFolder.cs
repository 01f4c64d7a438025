/*
 * Gives read-only access to reference standards stored as .dat files in the Standards folder under
 * a base path, which must exist at construction. Keys are bare file names. A lookup resolves the
 * key through Folder's path helper and returns null when the file is absent.
 */
using System.Collections.Generic;
using System.IO;
using SystemWrapper.IO;
using DilatometerOptionController.Records;

namespace DilatometerOptionController.IO.Project
{
    class StandardsFolder : Folder, IStandardsFolder
    {
        public StandardsFolder(string basePath, IDirectoryWrap directory, IFileWrap file) : base(directory, file)
        {
            folderPath = Path.Combine(basePath, "Standards");
            if (!directory.Exists(folderPath))
                throw new DirectoryNotFoundException(@"Standards folder '" + folderPath + @"' does not exist.");
        }
        public new Reference GetRecord(string key)
        {
            Reference reference = null;
            if (this.HasRecord(key))
            {
                reference = Reference.Deserialize(this.GetFullPath(key));
            }

            return reference;
        }

        /// <summary>
        /// Overrides Folder's .cfg listing because standards are stored as .dat files.
        /// </summary>
        public override IList<string> GetKeys()
        {
            var files = new List<string>(directory.GetFiles(folderPath, "*.dat"));
            var fileNames = new List<string>();
            foreach (var fil in files)
            {
                fileNames.Add(Path.GetFileName(fil));
            }
            return fileNames;
        }
    }
}
