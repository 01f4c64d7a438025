/*
 * Declares a string-keyed store of cell calibration records that also groups keys by calibration
 * ID, can list those IDs, and can list the keys under one ID.
 */
using System.Collections.Generic;
using DilatometerOptionController.Records;


namespace DilatometerOptionController.IO.Project
{
    interface ICellsFolder
    {
        CellCalibration GetRecord(string key);
        void SetRecord(CellCalibration rec);
        IList<string> GetKeys();
        bool HasRecord(string key);

        IList<string> GetKeys( string CalibrationID );
        bool HasCalibration( string calID );
        IList<string> GetCalibrations();
    }
}
