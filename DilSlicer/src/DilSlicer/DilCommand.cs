/*
 * Lists the kinds of command the slicer handles, from None through Invalid.
 */
namespace DilSlicer
{
    internal enum DilCommand
    {
        None,
        Abort,
        Pause,
        Resume,
        GetStatus,
        Refresh,
        Invalid
    }
}
