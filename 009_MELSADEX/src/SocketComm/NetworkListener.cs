/*
 * Wraps TcpListener so the command listener can start, stop and accept sockets through an
 * interface; the port-only constructor binds to the IPv4 loopback address, so only local clients
 * can connect.
 */
using System.Net.Sockets;
using System.Net;

namespace SocketComm
{
    public class NetworkListener : Interfaces.INetworkListener
    {
        private readonly TcpListener mListener;

        public NetworkListener(IPAddress localaddr, int port)
        {
            mListener = new TcpListener(localaddr, port);
        }
        public NetworkListener(int port)
        {
            byte[] ip = new byte[] { 127, 0, 0, 1 };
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

        public ISocketStream AcceptConnection()
        {
            // Blocks until a client connects.
            Socket socket = mListener.AcceptSocket();
            return new SocketStream(socket);
        }
    }
}
