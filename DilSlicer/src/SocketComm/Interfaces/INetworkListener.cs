/*
 * Declares a network listener that starts, stops and accepts connections as socket streams.
 */
namespace SocketComm.Interfaces
{
	public interface INetworkListener
	{
		void Start();

		void Stop();

		ISocketStream AcceptConnection ();
	}
}
