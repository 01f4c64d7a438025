/*
 * Named command codes, with None and Invalid alongside the actions.
 */
namespace MELSADEX
{
    internal enum MELSADEXCommand
    {
        None,
        Abort,
        Pause,
        Resume,
        Refresh,
        GetStatus,
        Invalid,
    };
}
