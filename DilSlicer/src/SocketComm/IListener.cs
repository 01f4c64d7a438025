/*
 * Declares a command listener that reports a pending command through a bool and an out string, and
 * that sends replies, clears and shuts down.
 */
namespace SocketComm
{
	public interface IListener
	{
		void Shutdown();

		bool GetCommand(out string command);

		void SendResponse(string response);

		void Clear();
	}
}
