/*
 * Declares a string-keyed store of probe calibration records shaped like the cells folder, with
 * keys also grouped by calibration ID and a list of those IDs.
 */
using DilatometerOptionController.Records;
using System.Collections.Generic;

namespace DilatometerOptionController.IO.Project { 
    interface IProbesFolder
    {
        ProbeCalibration GetRecord(string key);
        void SetRecord(ProbeCalibration rec);
        IList<string> GetKeys();
        bool HasRecord(string key);

        IList<string> GetKeys(string CalibrationID);
        bool HasCalibration(string calID);
        IList<string> GetCalibrations();

    }
}
