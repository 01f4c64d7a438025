/*
 * Represents one project folder on disk. The constructor can first create the folder and its fixed
 * subfolders. It then requires that the folder exists and builds the view, sample cell, region and
 * baseline folder objects over the same path and the same directory and file wrappers. Only the
 * baseline folder also receives the data file writer factory. ProjectRec is rebuilt from the path
 * and the folder's last write time each time it is read.
 */
using System;
using System.IO;
using System.Linq;
using DilatometerOptionController.Records;
using MELSADEX;
using BRIRIREX;
using BRIRIREX.FileIO.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SystemWrapper.IO;


namespace DilatometerOptionController.IO.Project
{
    internal class ProjectRep : IProjectRep
    {
        private readonly IDirectoryWrap directory;
        private readonly string path;


        /// <summary>
        /// With createProject true the folder must not exist yet, or CreateProject throws
        /// IOException. With it false, a missing folder throws DirectoryNotFoundException, so no
        /// instance is ever built over a folder the directory wrapper reports as absent.
        /// </summary>
        public ProjectRep(string projectPath, bool createProject, IDirectoryWrap directory, IFileWrap file, Func<string, IDatFileWriter> datfileWriterFactory)
        {
            // path and directory are assigned before CreateProject runs because it reads both
            // fields.
            path = projectPath;
            this.directory = directory;

            if (createProject)
                CreateProject();
            if (!directory.Exists(projectPath))
                throw new DirectoryNotFoundException("Project folder '" + projectPath + "' does not exist.");

            // Each folder object receives the project root, not its own subfolder path.
            Views = new ViewFolder(projectPath, directory, file);
            SampleCells = new SampleCellFolder(projectPath, directory, file);
            Regions = new RegionFolder(projectPath, directory, file);
            Baselines = new BaselineFolder(projectPath, directory, file, datfileWriterFactory);
        }
        #region accessors

        /// <summary>
        /// This is computed on every access, so lastModified reflects the folder when it is read
        /// rather than when this object was built.
        /// </summary>
        public ProjectRecord ProjectRec => GetRecord();
        public IViewFolder Views { get; private set; }
        public ISampleCellFolder SampleCells { get; private set; }
        public IRegionFolder Regions { get; private set; }
        public IBaselineFolder Baselines { get; private set; }

        #endregion // accessors

        #region private methods

        private void CreateProject()
        {
            if (directory.Exists(path))
                throw new IOException("directory exists");

            // Consider creating these as part of the independent folder representative - the rule should
            // be that a call only has to deal with its folder space, not those of other classes.  App 
            // can check if a folder is missing and recreate.
            directory.CreateDirectory(path);
            // The subfolders are created only after the project folder itself, which is the order
            // CreateDirectory calls here rely on.
            directory.CreateDirectory(Path.Combine(path, "raw"));
            directory.CreateDirectory(Path.Combine(path, "regions"));
            directory.CreateDirectory(Path.Combine(path, "photosanddocuments"));
            directory.CreateDirectory(Path.Combine(path, "samplecellproperties"));
            directory.CreateDirectory(Path.Combine(path, "baselines"));
            directory.CreateDirectory(Path.Combine(path, "views"));
        }


        private ProjectRecord GetRecord()
        {
            var record = new ProjectRecord();

            // this is an inefficient way to get the title and folderLocation, but will work for now.
            var splitpath = path.Split('\\');
            // Only '\' separates parts. For C:\Projects\Alpha the title is Alpha, and the next two
            // lines drop the last part and rejoin the rest, so folderLocation is C:\Projects.
            record.title = splitpath[splitpath.Length - 1];
            splitpath = splitpath.Take(splitpath.Count() - 1).ToArray();
            record.folderLocation = String.Join("\\", splitpath);
            record.lastModified = directory.GetLastWriteTime(path);
            // The full project path serves as the record's ID.
            record.ID = path;

            return record;
        }

        #endregion // private methods
    }
}
