/*
 * Declares a line-based client on a settable port, where each command written gives back a string
 * reply.
 */
namespace DilatometerOptionController
{
    public interface ISocketClient
    {
        int Port { get; set; }
        void Connect();
        void Disconnect();
        string WriteLine(string command);
    }
}
