/*
 * Wraps one accepted socket as line-oriented text I/O. Reads go through a StreamReader, writes go
 * through an auto-flushing StreamWriter, and disconnection is detected by polling the socket.
 */
using System.IO;
using System.Net.Sockets;
using SocketComm.Interfaces;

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
            // AutoFlush sends each write at once, so the ">" prompt reaches the client without a
            // newline.
            mWriter = new StreamWriter(mStream) { AutoFlush = true };
        }

        public bool Connected
        {
            get 
            { 
                try 
                { 
                    // Poll with a 1-microsecond timeout reports readable when data is waiting or
                    // the peer has closed. Readable with nothing available therefore means closed,
                    // and a SocketException also counts as disconnected.
                    return !(mSocket.Poll(1, SelectMode.SelectRead) && mSocket.Available == 0); 
                } 
                catch (SocketException) 
                { 
                    return false; 
                } 
            }
        }

        public string ReadLine()
        {
            return mReader.ReadLine();
        }
        public void WriteLine(string line)
        {
            mWriter.WriteLine(line);
        }
        public void Write (string output)
        {
            mWriter.Write(output);
        }

        public void Close()
        {
            // The NetworkStream was created without owning the socket, so the socket stays open
            // until CloseSocket. RemoteEndPointStr can still be read in between.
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
