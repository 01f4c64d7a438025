/*
 * Wraps a connected socket in one network stream with a reader and an auto-flushing writer on top
 * of it, so written lines reach the peer at once and incoming lines are read back as text.
 * Connected checks the socket itself rather than the stream. The class closes the stream and the
 * socket in separate calls.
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

		public SocketStream (Socket aSocket)
		{
			mSocket = aSocket;
			mStream = new NetworkStream (mSocket);
			mReader = new StreamReader (mStream);
			mWriter = new StreamWriter (mStream);
			// Without AutoFlush, output from WriteLine would stay in the writer's buffer instead
			// of being sent to the peer.
			mWriter.AutoFlush = true;
		}

		public bool Connected
		{
			get
			{
				try
				{
					// Poll with SelectRead is true when data is waiting or the peer has closed the
					// connection, so a readable socket with zero Available bytes means the
					// connection is closed. For example, readable with 0 bytes gives false, and
					// readable with 5 bytes gives true.
					return !mSocket.Poll (1, SelectMode.SelectRead) || mSocket.Available != 0;
				}
				catch (SocketException)
				{
					// A socket error during the check counts as disconnected.
					return false;
				}
			}
		}

		public string ReadLine ()
		{
			// Returns null at the end of the stream, as StreamReader does.
			return mReader.ReadLine ();
		}

		public void WriteLine (string line)
		{
			mWriter.WriteLine (line);
		}

		public void Write (string output)
		{
			mWriter.Write (output);
		}

		public void Close ()
		{
			// The NetworkStream was created without owning the socket, so this call leaves the
			// socket open; CloseSocket closes it.
			mStream.Close ();
		}

		public void CloseSocket()
		{
			mSocket.Close ();
		}

		public string RemoteEndPointStr
		{
			get{ return mSocket.RemoteEndPoint.ToString (); }
		}
	}
}
