/*
 * Lists what the slicer may wait on: nothing, a socket reply or a command-line reply.
 */
namespace DilSlicer
{
    internal enum WaitingState
    {
        NotWaiting,
        WaitingForSocketResponse,
        WaitingForCommandLineResponse
    }
}
