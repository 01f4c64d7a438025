/*
 * Bundles the directory, file and clock wrappers, the cell, probe and standards folders, and a
 * factory that builds a project representation from a string and a bool.
 */
using System;
using SystemWrapper.IO;

namespace DilatometerOptionController.IO.Project
{
    interface IDilatometerOptionFileIO
    {
        IDirectoryWrap directory { get; }
        IFileWrap file { get; }
        Func<string, bool, IProjectRep> projectRepFactory { get; }
        ICellsFolder cellsFolder { get; }
        IProbesFolder probesFolder { get; }
        IStandardsFolder standardsFolder { get; }
        SystemWrapper.IDateTimeWrap dateTime { get; }

    }
}
