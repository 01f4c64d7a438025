/*
 * Exposes one project's metadata record with its view, sample cell, region and baseline folders,
 * all through getters only.
 */
using DilatometerOptionController.Records;

namespace DilatometerOptionController.IO.Project
{
    interface IProjectRep
    {
        ProjectRecord ProjectRec { get; }
        IViewFolder Views { get; }
        ISampleCellFolder SampleCells { get; }
        IRegionFolder Regions { get; }
        IBaselineFolder Baselines { get; }
    }
}
