/*
 * Contract to start, stop and accept incoming socket connections while blocking.
 */
namespace SocketComm.Interfaces
{
	public interface INetworkListener
	{
		void Start();
		void Stop();
		ISocketStream AcceptConnection();
	}
}
