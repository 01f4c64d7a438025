/*
 * Named states of the overall process: starting up, running or paused.
 */
namespace MELSADEX
{
    internal enum MELSADEXStatus
    {
        starting_up, running, paused
    }
}
