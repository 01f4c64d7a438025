/*
 * Declares a listener with Start and Stop, and an AcceptConnection call that returns an
 * ISocketStream.
 */
namespace SocketComm.Interfaces
{
    public interface INetworkListener
    {
        void                    Start                () ;
        void                    Stop                 ();
        ISocketStream           AcceptConnection     ();
    }
}
