/*
 * Defines four internal enums for commands, run modes and two kinds of status; each defaults to
 * its first listed member, which is numbered zero.
 */
namespace MergeDat
{
    internal enum MergeDatCommand
    {
        None,
        Abort,
        Pause,
        Resume,
        Refresh,
        GetStatus,
        Invalid,
    }

    internal enum RunMode
    {
        OneShot,
        Continuous,
    }

    internal enum MergeDatStatus
    {
        StartingUp,
        Running,
        Paused,
    }

    internal enum PipeLineStatus
    {
        starting_up,
        tracking,
        lagging,
        complete,
        paused,
    }
}
