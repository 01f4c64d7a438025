using GenericFilter.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Mono.Options;

namespace GenericFilter 
{
    //! commands received over the command channel
    enum FilterCommand
    {
        /// <summary>
        /// None is 0 and means no command is pending; Main sends no response for it.
        /// </summary>
        None = 0,
        Abort,
        Pause,
        Resume,
        GetStatus,
        Refresh,
        Invalid
    }

    //! state of the filter binary
    enum FilterStatus
    {
        /// <summary>
        /// Program starts in starting_up and changes to running just before the readiness
        /// handshake.
        /// </summary>
        starting_up = 0,
        running,
        paused,
        aborting
    }

    //! state of the data pipeline
    enum PipeLineStatus
    {
        /// <summary>
        /// GetStatus sends these names as text via ToString, so renaming one changes the reported
        /// status.
        /// </summary>
        starting_up = 0,
        tracking,
        lagging,
        complete,
        paused
    }

    //! run mode of the filter
    enum RunMode
    {
        /// <summary>
        /// oneshot is 0, matching Program's initial runMode.
        /// </summary>
        oneshot = 0,
        continuous
    }
}

namespace Mono.Options
{
    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);
}
