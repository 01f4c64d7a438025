using System;
using System.Collections.Generic;
using System.IO;
using SystemWrapper.IO;
using DilatometerOptionController.Records;
using System.Linq;

namespace DilatometerOptionController.IO.Project
{
    /// <summary>
    /// Base for folders of record files. Each subclass sets folderPath in its constructor, before
    /// any lookup uses it.
    /// </summary>
    class Folder
    {
        protected IDirectoryWrap directory;
        protected IFileWrap file;
        protected string folderPath;

        public Folder(IDirectoryWrap directory, IFileWrap file)
        {
            this.directory = directory;
            this.file = file;
        }

        public virtual bool HasRecord(string key)
        {
            return file.Exists(GetFullPath(key));
        }

        /// <summary>
        /// Returns bare file names, not full paths, of the .cfg files directly in the folder.
        /// </summary>
        public virtual IList<string> GetKeys()
        {
            var files = new List<string>(directory.GetFiles(folderPath, "*.cfg"));
            var fileNames = new List<string>();
            foreach (var fil in files)
            {
                fileNames.Add(Path.GetFileName(fil));
            }
            return fileNames;
        }

        /// <summary>
        /// Given the Key, returns the complete path to a file.
        /// If the Key already contains the folder, the folder part is removed from it first.
        /// The remaining name is then appended to the folder string.
        /// </summary>
        /// <param name="key">Either filename.cfg or Path/filename.cfg</param>
        /// <returns></returns>
        protected string GetFullPath(string key)
        {
            string filepath;

            var s = key.IndexOf(folderPath);

            // Removes the folder prefix and the separator after it. For example, root/x/a.cfg with
            // folderPath root/x leaves a.cfg.
            var nameOnly = s < 0 ? key : key.Remove(s, folderPath.Length + 1);

            filepath = Path.Combine(folderPath, nameOnly);


            return filepath;
        }
    }
}
