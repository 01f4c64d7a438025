/*
 * Wraps a text connection with a remote endpoint string, a Connected flag, line and raw read and
 * write calls, and two separate close operations.
 */
namespace SocketComm
{
    public interface ISocketStream
    {
        string                  RemoteEndPointStr   { get; }

        bool                    Connected           { get; }
        string                  ReadLine            ();
        void                    WriteLine           (string line);
        void                    Write               (string output);
        void                    Close               ();
        void                    CloseSocket         ();
    }
}
