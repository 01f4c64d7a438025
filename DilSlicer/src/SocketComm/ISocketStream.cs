/*
 * Declares a line-based socket connection with a liveness check, separate closing of the stream
 * and the socket, and the remote endpoint as text.
 */
namespace SocketComm
{
	public interface ISocketStream
	{
		bool Connected { get; }

		string ReadLine ();

		void WriteLine (string line);

		void Write (string output);

		void Close();

		void CloseSocket ();

		string RemoteEndPointStr { get; }
	}
}
