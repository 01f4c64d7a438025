/*
 * Lists the slicer states: starting up, running, paused or aborting.
 */
namespace DilSlicer
{
    internal enum SlicerStatus
    {
        starting_up,
        running,
        paused,
        aborting
    }
}
