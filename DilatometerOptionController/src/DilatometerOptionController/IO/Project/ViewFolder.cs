/*
 * Stores view records as subfolders of the project's views folder. A key is a subfolder name, and
 * a record counts as present only when that subfolder holds a view.cfg file. The constructor
 * throws when the views folder is missing, so later calls can assume it exists.
 */
using System.Collections.Generic;
using System.IO;
using DilatometerOptionController.Records;
using SystemWrapper.IO;

namespace DilatometerOptionController.IO.Project {
    internal class ViewFolder: Folder, IViewFolder {

        public ViewFolder(string projectPath, IDirectoryWrap directory, IFileWrap file ) : base(directory: directory, file: file) {
            this.folderPath = Path.Combine(projectPath,"views");
            if ( !directory.Exists(this.folderPath) )

                throw new DirectoryNotFoundException("View folder '" + this.folderPath + "' does not exist.");
        }

        public ViewRecord GetRecord(string key) {
            ViewRecord rec = null;
            // Returns null for a missing key instead of throwing.
            if (HasRecord(key)) {
                rec = ViewRecord.Deserialize(Path.Combine(folderPath,key,"view.cfg"));
            }
            return rec;
        }

        public void SetRecord(ViewRecord rec) {
            rec.Serialize(GetFullPath(rec.ID));
        }

        public void RemoveRecord(string path) {
            // Deletes recursively, so the subfolder goes together with its view.cfg and any other
            // files in it.
            Directory.Delete(GetFullPath(path), true);
        }

        public override bool HasRecord(string key) {
            return Directory.Exists(Path.Combine(folderPath,key)) && File.Exists(Path.Combine(folderPath,key,"view.cfg"));
        }

        public override IList<string> GetKeys() {
            // Keys are bare subfolder names, e.g. a path ending in views\Run A yields "Run A",
            // whether or not that subfolder holds view.cfg.
            var dirList = new List<string>(directory.GetDirectories(folderPath));
            var keyList = new List<string>();

            foreach(var item in dirList) {
                keyList.Add(Path.GetFileName(item));
            }
            return keyList;
        }
    }
}
