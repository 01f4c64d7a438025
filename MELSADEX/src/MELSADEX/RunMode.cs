/*
 * Two run modes: a single pass or continuous operation.
 */
namespace MELSADEX
{
    internal enum RunMode
    {
        OneShot, Continuous
    }
}
