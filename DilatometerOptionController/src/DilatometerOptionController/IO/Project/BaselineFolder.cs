/*
 * Gives access to baseline records stored as .dat files in a project's baselines folder, building
 * on Folder's path and existence helpers. The constructor fails at once if the folder is missing.
 * Reading deserializes a record by key, writing serializes through a .dat writer built by the
 * injected factory, and key listing returns bare file names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SystemWrapper.IO;
using DilatometerOptionController.Records;
using BRIRIREX.FileIO.Interfaces;

namespace DilatometerOptionController.IO.Project
{
    class BaselineFolder : Folder, IBaselineFolder
    {
        private readonly Func<string, IDatFileWriter> datfileWriterFactory;

        public BaselineFolder(string projectPath, IDirectoryWrap directory, IFileWrap file, Func<string, IDatFileWriter> datfileWriterFactory)
            : base(directory, file)
        {
            folderPath = Path.Combine(projectPath, "baselines");
            if (!directory.Exists(folderPath))
                throw new DirectoryNotFoundException(@"Baselines folder '" + folderPath + @"' does not exist.");
            this.datfileWriterFactory = datfileWriterFactory;
        }
        public new Baseline GetRecord(string key)
        {
            // Unlike the other folders, a missing key yields an empty Baseline rather than null.
            Baseline b = new Baseline();
            if (this.HasRecord(key))
            {
                b.Deserialize(this.GetFullPath(key));
            }

            return b;
        }
        public new void SetRecord(Baseline rec)
        {
            rec.Serialize(datfileWriterFactory(Path.Combine(folderPath, rec.ID)));
        }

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
