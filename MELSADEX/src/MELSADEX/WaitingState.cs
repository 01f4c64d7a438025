/*
 * Whether a reply is awaited, and whether from a socket or the command line.
 */
namespace MELSADEX
{
    internal enum WaitingState
    {
        NotWaiting, 
        WaitingForSocketResponse,
        WaitingForCommandLineResponse
    }
}
