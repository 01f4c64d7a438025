/*
 * Holds the file and directory wrappers, the clock wrapper, a project factory and the cells,
 * probes and standards folder objects passed in at construction, and exposes each one as a
 * property. Nothing is created or checked here. Each folder has already run its own constructor,
 * which throws if its directory is missing, before it can be handed to this object.
 */
using System;
using SystemWrapper;
using SystemWrapper.IO;
using DilatometerOptionController.Records;

namespace DilatometerOptionController.IO.Project
{
    class DilatometerOptionFileIO : IDilatometerOptionFileIO
    {
        private IDirectoryWrap _directory;
        private IFileWrap _file;
        private IDateTimeWrap _dateTime;
        private Func<string, bool, IProjectRep> _projectRepFactory;
        private ICellsFolder _cellsFolder;
        private IProbesFolder _probesFolder;
        private IStandardsFolder _standardsFolder;

        /// <summary>
        /// Setters are private, so the dependencies are fixed after construction.
        /// </summary>
        public IDirectoryWrap directory
        {
            get { return _directory; }
            private set { _directory = value; }
        }
        public IFileWrap file
        {
            get { return _file; }
            private set { _file = value; }
        }
        public IDateTimeWrap dateTime
        {
            get { return _dateTime; }
            private set { _dateTime = value; }
        }

        /// <summary>
        /// Takes a string and a bool and returns a project representation; the meaning of the
        /// arguments is decided by the supplied factory.
        /// </summary>
        public Func<string,bool,IProjectRep> projectRepFactory
        {
            get { return _projectRepFactory; }
            private set { _projectRepFactory = value; }
        }

        public ICellsFolder cellsFolder
        {
            get { return _cellsFolder; }
            private set { _cellsFolder = value; }
        }

        public IProbesFolder probesFolder
        {
            get { return _probesFolder; }
            private set { _probesFolder = value; }
        }
        public IStandardsFolder standardsFolder
        {
            get { return _standardsFolder; }
            private set { _standardsFolder = value; }
        }

        public DilatometerOptionFileIO(IDirectoryWrap directory, IFileWrap file, IDateTimeWrap dateTime,
                                        Func<string,bool,IProjectRep> projectRepFactory, ICellsFolder cellsFolder,
                                         IProbesFolder probesFolder, IStandardsFolder standardsFolder)
        {
            this.directory = directory;
            this.file = file;
            this.dateTime = dateTime;
            this.projectRepFactory = projectRepFactory;
            this.cellsFolder = cellsFolder;
            this.probesFolder = probesFolder;
            this.standardsFolder = standardsFolder;
        }
    }
}
