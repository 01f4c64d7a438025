/*
 * Declares a listener that starts, stops, and accepts connections as ISocketStream objects.
 */
using SocketComm.Interfaces;

namespace SocketComm.Interfaces
{
    public interface INetworkListener
    {
        void Start();
        void Stop();    
        ISocketStream AcceptConnection();
    }
}
