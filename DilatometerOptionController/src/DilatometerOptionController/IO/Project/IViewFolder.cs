/*
 * Declares a string-keyed store of view records which, unlike the other folders, can also remove a
 * record, given a path string.
 */
using DilatometerOptionController.Records;
using System.Collections.Generic;

namespace DilatometerOptionController.IO.Project
{
    interface IViewFolder
    {
        ViewRecord GetRecord( string key );
        void SetRecord( ViewRecord rec);
        void RemoveRecord( string path );
        bool HasRecord( string key );
        IList<string> GetKeys();
    }
}
