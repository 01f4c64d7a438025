using System.Net;
using System.Net.Sockets;
using SocketComm.Interfaces;

namespace SocketComm
{
	/// <summary>
	/// network listener.
	/// </summary>
	public class NetworkListener : INetworkListener
	{
		readonly TcpListener mListener;

		/// <summary>
		/// Initializes a new instance of the <see cref="SocketComm.NetworkListener"/> class.
		/// </summary>
		/// <param name="localaddr">Localaddr.</param>
		/// <param name="port">Port.</param>
		public NetworkListener(IPAddress localaddr, int port)
		{
			mListener = new TcpListener(localaddr,port);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SocketComm.NetworkListener"/> class.
		/// </summary>
		/// <param name="port">Port.</param>
		public NetworkListener(int port)
		{
			// 127.0.0.1
			byte[] b = new byte[4];
			b[0]=127;
			b[3]=1;
			mListener = new TcpListener(new IPAddress(b),port);
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		public void Start()
		{
			mListener.Start();
		}
		
		/// <summary>
		/// Stop this instance.
		/// </summary>
		public void Stop()
		{
			mListener.Stop();
		}
		
		/// <summary>
		/// Accepts the connection synchronously
		/// </summary>
		/// <returns>socket connection</returns>
		public ISocketStream AcceptConnection()
		{
			// Blocks until a client connects.
			Socket mSocket = mListener.AcceptSocket();
			return new SocketStream(mSocket);
		}
	}
}
