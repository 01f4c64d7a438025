/*
 * Declares starting and stopping a listener, and accepting connections as socket streams.
 */
using System.Net.Sockets;



namespace SocketComm.Interfaces
{
    public interface INetworkListener
    {
        void Start();

        void Stop();

        ISocketStream AcceptConnection();
    }
}
