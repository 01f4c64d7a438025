using System;
using Mono.Options;
using SocketComm.Interfaces;
using System.IO;

namespace GenericFilter
{
    /// <summary>
    /// Represents the current state of the CommandChannel
    /// 
    /// </summary>
    internal enum WaitingState
    {
        /// <summary>
        /// NotWaiting is 0, the default value of an unset field.
        /// </summary>
        NotWaiting = 0,
        WaitingForSocketResponse,
        WaitingForCommandLineResponse
    };
}

namespace SocketComm
{
    /// /////////////////////////////////////////////////////////////////////////////////
    public interface IListener
    {
        /// <summary>
        /// Contract between the command channel and a source of command lines and responses.
        /// </summary>
        void Shutdown();
        Boolean GetCommand(out string command);
        void SendResponse(string response);
        void Clear();
    }

    /// /////////////////////////////////////////////////////////////////////////////////
    public interface ISocketStream
    {
        /// <summary>
        /// Abstraction over a connected client so the socket can be replaced in tests.
        /// </summary>
        bool Connected { get; }
        string ReadLine();
        void WriteLine(string line);
        void Write(string output);
        void Close();
        void CloseSocket();
        string RemoteEndPointStr { get; }
    }

    /// /////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Encapsulates a socket and provides the methods to read lines from the client
    /// and write lines back.
    /// </summary>
    public class SocketStream : ISocketStream
    {
        //! socket data member
        private readonly System.Net.Sockets.Socket mSocket;

        //! network stream data member
        private readonly Stream mStream;

        //! reader data member
        private readonly StreamReader mReader;

        //! writer data member
        private readonly StreamWriter mWriter;

        //! constructor
        //! also initializes the network stream reader (mReader) and writer (mWriter).
        public SocketStream(System.Net.Sockets.Socket aSocket)
        {
            // NetworkStream built from a socket does not own it by default, which is why Close and
            // CloseSocket are separate.
            this.mSocket = aSocket; // keep the socket instance
            mStream = new System.Net.Sockets.NetworkStream(mSocket);
            mReader = new StreamReader(mStream);
            mWriter = new StreamWriter(mStream);

            // Each response reaches the client as soon as it is written.
            mWriter.AutoFlush = true; // do this so that we don't have to flush each time we write to the output stream
        }

        /// //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Check if the connection is still open/working. Returns false if the connection is no longer usable.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    // A socket that polls readable with zero bytes available means the peer closed
                    // the connection; readable with data is still connected.
                    return !(mSocket.Poll(1, System.Net.Sockets.SelectMode.SelectRead) && mSocket.Available == 0);
                }
                catch (System.Net.Sockets.SocketException)
                {
                    // Any socket error counts as disconnected.
                    return false;
                }
            }
        }

        /// //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Reads the next line this SocketStream's incoming stream.
        /// </summary>
        public string ReadLine()
        {
            // Blocks until a full line arrives; returns null once the peer has closed the stream.
            string retval = mReader.ReadLine();
            return retval;
        }

        /// //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Writes the given line to the underlying stream.
        /// </summary>
        public void WriteLine(string line)
        {
            mWriter.WriteLine(line);
        }

        /// //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Writes the given text to the underlying stream.
        /// </summary>
        public void Write(string output)
        {
            mWriter.Write(output);
        }

        /// //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Closes this SocketStream. After calling this function, this instance is no longer valid.
        /// </summary>
        public void Close()
        {
            // Closes the stream only; call CloseSocket to release the socket too.
            mStream.Close();
        }

        /// //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Closes the underlying socket.
        /// </summary>
        public void CloseSocket()
        {
            mSocket.Close();
        }

        //! a string description of remote end point data
        public string RemoteEndPointStr
        {
            // Throws if the socket has already been closed.
            get { return mSocket.RemoteEndPoint.ToString(); }
        }

    }
}
