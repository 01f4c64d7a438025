/*
 * Declares a string-keyed store of measurement regions; SetRecord takes the record without a
 * separate key.
 */
using DilatometerOptionController.Records;
using System.Collections.Generic;

namespace DilatometerOptionController.IO.Project
{
    interface IRegionFolder
    {
        MeasurementRegion GetRecord( string key );
        void SetRecord( MeasurementRegion rec );
        bool HasRecord( string key );
        IList<string> GetKeys();
    }
}
