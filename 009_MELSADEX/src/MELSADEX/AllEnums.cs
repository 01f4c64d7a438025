namespace MELSADEX
{
    /// <summary>
    /// Pipeline status values.
    /// </summary>
    enum PipeLineStatus
    {
        StartingUp,
        Tracking,
        Lagging,
        Complete,
        Paused,
    };

    enum RunMode
    {
        OneShot,
        Continuous,
    }
    
    enum MELSADEXCommand
    {
        None,
        Abort,
        Pause,
        Resume,
        Refresh,
        GetStatus,
        Invalid,
    }

    enum MELSADEXStatus
    {
        StartingUp,
        Running,
        Paused,
    }

    /// <summary>
    /// A single value holds this, so only one kind of wait is tracked at a time.
    /// </summary>
    enum WaitingState
    {
        NotWaiting,
        WaitingForSocketResponse,
        WaitingForCommandLineResponse,
    }
}
