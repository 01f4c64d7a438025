/*
 * Wraps an accepted socket in a text reader and writer over one network stream, so callers
 * exchange whole lines.
 */
using System.Net.Sockets;
using System.IO;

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
            // AutoFlush sends each written line at once; otherwise a response could sit in the
            // buffer while the client waits.
            mWriter.AutoFlush = true;
        }

        public string ReadLine()
        {
            // Returns null once the remote side closes the connection.
            return mReader.ReadLine();
        }

        public void WriteLine(string line)
        {
            mWriter.WriteLine(line);
        }

        public void Close()
        {
            mStream.Close();
        }

        public void CloseSocket()
        {
            mSocket.Close();
        }

        public string RemoteEndPointStr
        {
            get { return mSocket.RemoteEndPoint.ToString(); }
        }
    }
}
