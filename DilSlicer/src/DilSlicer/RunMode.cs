/*
 * Lists the run modes: a single pass or continuous running.
 */
namespace DilSlicer
{
    internal enum RunMode
    {
        oneshot,
        continuous
    }
}
