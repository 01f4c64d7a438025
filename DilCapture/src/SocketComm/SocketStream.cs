/*
 * Wraps a connected socket in a network stream with a line reader and an auto-flushing writer, so
 * text lines travel both ways. Closing the stream and closing the socket are separate calls.
 */
using System.IO;
using System.Net.Sockets;

namespace SocketComm
{
    public class SocketStream : ISocketStream
    {
        private readonly Socket mSocket;
        private readonly Stream mStream;
        private readonly StreamReader mReader;
        private readonly StreamWriter mWriter;

        public SocketStream(Socket aSocket)
        {
            mSocket = aSocket;
            mStream = new NetworkStream(mSocket);
            mReader = new StreamReader(mStream);
            mWriter = new StreamWriter(mStream);
            mWriter.AutoFlush = true;
        }

        public bool Connected
        {
            get
            {
                try
                {
                    // Poll reporting readable while no bytes are available means the peer closed
                    // or reset the connection. A SocketException also counts as disconnected.
                    return !(mSocket.Poll(1, SelectMode.SelectRead) && (mSocket.Available == 0));
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        public string ReadLine() => mReader.ReadLine();
        public void WriteLine(string line) => mWriter.WriteLine(line);
        public void Write(string output) => mWriter.Write(output);

        public void Close() => mStream.Close();
        public void CloseSocket() => mSocket.Close();
        public string RemoteEndPointStr=> mSocket.RemoteEndPoint.ToString();
    }
}
