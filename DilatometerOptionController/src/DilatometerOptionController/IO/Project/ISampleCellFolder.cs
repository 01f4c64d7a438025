/*
 * Declares a string-keyed store of sample cell properties, read by key and written by passing the
 * record alone.
 */
using DilatometerOptionController.Records;
using System.Collections.Generic;

namespace DilatometerOptionController.IO.Project
{
    interface ISampleCellFolder
    {
        SampleCellProperties GetRecord( string key );
        void SetRecord( SampleCellProperties rec );
        bool HasRecord( string key );
        IList<string> GetKeys();
    }
}
