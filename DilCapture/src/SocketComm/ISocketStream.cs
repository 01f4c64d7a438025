/*
 * Declares line-oriented text reading and writing over a socket connection, with two distinct
 * close calls.
 */
namespace SocketComm
{
    public interface ISocketStream
    {
        bool Connected { get; }

        string ReadLine();

        void WriteLine(string line);

        void Write(string output);

        void Close();

        void CloseSocket();

        string RemoteEndPointStr { get; }
    }
}
