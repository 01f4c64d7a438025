using System.Net.Sockets;
using System.Net;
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

        public NetworkListener(int port)
        {
            var localaddr = new byte[] { 127, 0, 0, 1 };
            mListener = new TcpListener(new IPAddress(localaddr), port);
        }
        public void Start()
        {
            mListener.Start();
        }
        public void Stop()
        {
            mListener.Stop();
        }
        public ISocketStream AcceptConnection()
        {
            // Blocks until a client connects.
            var socket = mListener.AcceptSocket();
            return new SocketStream(socket);
        }
    }
}
