/*
 * Lists the pipeline states: starting up, tracking, lagging, complete or paused.
 */
namespace DilSlicer
{
    internal enum PipeLineStatus
    {
        starting_up,
        tracking,
        lagging,
        complete,
        paused
    }
}
