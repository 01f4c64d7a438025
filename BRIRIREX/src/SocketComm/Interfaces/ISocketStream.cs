/*
 * Line-based text reading and writing over one connected socket, with a connection check and
 * closing.
 */
namespace SocketComm.Interfaces
{
	public interface ISocketStream
	{
		string RemoteEndPointStr { get; }

		string ReadLine ();
		void WriteLine (string line);
		void Write (string line);
		void Close ();
		bool Connected { get; }
		void CloseSocket();
	}
}
