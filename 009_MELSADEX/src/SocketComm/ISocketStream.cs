using System;
using System.Linq;

namespace SocketComm
{
	/// <summary>
	/// Interface partially implemented by conccrete socket implementation that defines a simple means to send/receive
	/// lines of text between the listener (but not the accepter) and it's client.
	/// </summary>
	public interface ISocketStream
	{
		/// <summary>
		/// Reads a line of text from the remote enpoint.
		/// </summary>
		/// <returns>The line.</returns>
		string ReadLine();

        /// <summary>
        /// Sends the supplied line to the remote endpoint.
        /// </summary>
        /// <param name="line">Line.</param>
        void WriteLine(String line);
        
        /// <summary>
        /// Closes the stream writer/reader, cloe the socket then closes the stream transport.
        /// </summary>
		void Close();
        
		/// <summary>
		/// Closes just the socket.
		/// </summary>
		void CloseSocket();

		/// <summary>
		/// Gets the remote end point.
		/// </summary>
		/// <value>The remote end pont string.</value>
		String RemoteEndPointStr
		{
			// Close shuts the reader and writer, then the socket, then the transport; CloseSocket
			// leaves the reader and writer open. This property gives the peer address as text.
			get;
		}
	}
}
