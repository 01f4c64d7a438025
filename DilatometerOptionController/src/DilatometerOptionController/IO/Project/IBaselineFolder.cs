/*
 * Declares a string-keyed store of Baseline records whose SetRecord takes the record alone, with
 * no separate key argument.
 */
using DilatometerOptionController.Records;
using System.Collections.Generic;

namespace DilatometerOptionController.IO.Project
{
    interface IBaselineFolder
    {
        Baseline GetRecord( string key );
        void SetRecord( Baseline rec );
        IList<string> GetKeys();
        bool HasRecord( string key );
    }
}
