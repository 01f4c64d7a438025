/*
 * Declares the project-level manager that creates, loads, reloads and closes a project and serves
 * view records, sample cell properties, measurement regions and baseline tables by path. Load and
 * the Validate methods hand back problems as lists of DOCError, while LoadBaselineTable hands back
 * a single DOCError. Lower-level file, directory and calibration folder access goes through
 * OptionIO.
 */
using System.Collections.Generic;
using DilatometerOptionController.Records;
using DilatometerOptionController.IO.Project;
using Newtonsoft.Json;
using SystemWrapper.IO;

namespace DilatometerOptionController
{
    interface IProjectManager
    {
        /// <summary>
        /// abs path to the .dilprj file that defines the project
        /// </summary>
        string ProjectPath { get; }
        /// <summary>
        /// abs path to the folder that contains the project file.
        /// </summary>
        string BasePath { get; }
        /// <summary>
        /// The record containing the metadata associated with the project.
        /// </summary>
        ProjectRecord ProjectRec { get; }

        /// <summary>
        /// Gives callers the file, directory, clock and record folder services as one bundle.
        /// </summary>
        IDilatometerOptionFileIO OptionIO { get; }

        void CreateProject( string path );
        /// <summary>
        /// Hands back the problems found while loading as a list of DOCError for the caller to
        /// inspect.
        /// </summary>
        List<DOCError> Load( string path );
        void Reload(); // clean up everything being watched
        void Close();

        bool HasViewRecord( string path );
        ViewRecord GetViewRecord( string path );
        void SetViewRecord(string path, ViewRecord rec);
        /// <summary>
        /// Takes a path argument, unlike GetSampleCellPaths and the other path listings.
        /// </summary>
        IList<string> GetViewPaths( string path );

        bool HasSampleCellProperty( string path );
        SampleCellProperties GetSampleCellProperty( string path );
        List<string> GetSampleCellPaths();
        /// <summary>
        /// Pairs each sample cell path with its properties in one call, so no second lookup per
        /// path is needed.
        /// </summary>
        List<KeyValuePair<string, SampleCellProperties>> GetSampleCellProperties();
        void SetSampleCellProperties( string path, SampleCellProperties rec );

        bool HasMeasurementRegion( string path );
        List<DOCError> ValidateRegion( MeasurementRegion region );
        List<string> GetMeasureRegionPaths();
        MeasurementRegion GetMeasurementRegion(string path );
        /// <summary>
        /// Takes a key where its neighbours take a path; saveToFile is true when omitted.
        /// </summary>
        void SetMeasurementRegion( string key, MeasurementRegion rec, bool saveToFile = true );
        void RemoveMeasurementRegion(string key );
        /// <summary>
        /// Spaced with the region members but belongs with the baseline table members below.
        /// </summary>
        bool HasBaselineTable( string path );

        Baseline GetBaselineTable( string path );
        List<string> GetBaselineTablePaths();
        void SetBaseline( string path, Baseline rec );
        
        /// <summary>
        /// Each validator hands back a list, so several problems in one record can be reported
        /// together.
        /// </summary>
        List<DOCError> ValidateViewRecord(ViewRecord rec);
        List<DOCError> ValidateSampleCellProperties(SampleCellProperties props);
        List<DOCError> ValidateGenerateBaselineTable(BaselineGeneratorParams parms);
        /// <summary>
        /// Takes the old path, the new path and the record, so a rename can carry an updated record
        /// with it.
        /// </summary>
        void RenameViewRecord(string path, string newPath, ViewRecord rec);
        /// <summary>
        /// Reports a single DOCError rather than the list that Load gives.
        /// </summary>
        DOCError LoadBaselineTable( string filePath );
    }
}
