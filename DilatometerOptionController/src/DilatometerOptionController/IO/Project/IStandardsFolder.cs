/*
 * Declares a string-keyed store of Reference records that can be looked up and listed but offers
 * no way to set one.
 */
using DilatometerOptionController.Records;
using System.Collections.Generic;

namespace DilatometerOptionController.IO.Project
{
    interface IStandardsFolder
    {
        Reference GetRecord(string key);
        IList<string> GetKeys();
        bool HasRecord(string key);
    }
}
