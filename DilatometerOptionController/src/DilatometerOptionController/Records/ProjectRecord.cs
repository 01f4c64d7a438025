/*
 * Holds one project's identity, folder, title and modification time, plus four string-keyed
 * concurrent tables of its baselines, measurement regions, sample cell properties and views.
 */
using System.Collections.Concurrent;
using SystemWrapper;

namespace DilatometerOptionController.Records
{
    class ProjectRecord
    {
        public string ID
        {
            get;
            set;
        }
        public string folderLocation = "";
        public string title = "";
        public IDateTimeWrap lastModified;


        public readonly ConcurrentDictionary<string, Baseline> baselineTableTable;
        public readonly ConcurrentDictionary<string, MeasurementRegion> measurementRegionTable;
        public readonly ConcurrentDictionary<string, SampleCellProperties> sampleCellPropertyTable;
        public readonly ConcurrentDictionary<string, ViewRecord> viewTable;

        /// <summary>
        /// The tables are readonly and created here, so after construction they are never null.
        /// Only their contents change, never the dictionary references, and the concurrent type
        /// lets several threads add or remove entries.
        /// </summary>
        public ProjectRecord()
        {
            viewTable = new ConcurrentDictionary<string, ViewRecord>();
            sampleCellPropertyTable = new ConcurrentDictionary<string, SampleCellProperties>();
            measurementRegionTable = new ConcurrentDictionary<string, MeasurementRegion>();
            baselineTableTable = new ConcurrentDictionary<string, Baseline>();
        }
    }
}
