using System;
using System.Net;
using System.Net.Sockets;
using SocketComm.Interfaces;

namespace SocketComm
{
    public class NetworkListener : INetworkListener
    {
        private readonly TcpListener mListener;

        public NetworkListener(IPAddress localaddr, int port)
        {
            mListener = new TcpListener(localaddr, port);
        }

		/// <summary>
		/// Sets the listener to the loopback adddress 127.0.0.1 at specified port
		/// </summary>
		/// <param name="port"></param>
        public NetworkListener(int port)
        {
	        // The array starts zeroed, so setting only the first and last bytes gives 127.0.0.1.
	        var ip = new Byte[4];
			ip[0] = 127;
			ip[3] = 1;
	        mListener = new TcpListener(new IPAddress(ip), port);
            
        }

        public void Start()
        {
            mListener.Start();
        }

        public void Stop()
        {
            mListener.Stop();
        }
        /// <summary>
		/// Returns a socket stream
		/// </summary>
		/// <returns></returns>
		public ISocketStream AcceptConnection()
        {

	        // Blocks until a client connects. Start must be called first, or TcpListener throws.
	        Socket clientSocket = mListener.AcceptSocket();

			return new SocketStream(clientSocket);

        }

    }
}
