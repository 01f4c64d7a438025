/*
 * Contract for polling commands from clients and sending replies to them.
 */
namespace SocketComm.Interfaces
{
	public interface IListener
	{
		void Shutdown();
		bool GetCommand(out string command);
		void SendResponse(string response );
	}
}
