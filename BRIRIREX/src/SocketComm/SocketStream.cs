/*
 * Wraps one accepted socket in a network stream with a text reader and an auto-flushing writer,
 * giving line-based I/O to the listener's service loop.
 */
using System.Net.Sockets;
using System.IO;
using SocketComm.Interfaces;

namespace SocketComm
{
	/// <summary>
	/// Socket stream mediator simplifies communications reponsibilities
	/// </summary>
	public class SocketStream : ISocketStream
	{
		readonly Socket mSocket;
		readonly Stream mStream;
		readonly StreamReader mReader;
		readonly StreamWriter mWriter;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SocketComm.SocketStream"/> class.
		/// </summary>
		/// <param name="aSocket">A socket.</param>
		public SocketStream(Socket aSocket)
		{
			mSocket=aSocket;
			mStream=new NetworkStream(mSocket);
			mReader=new StreamReader(mStream);
			mWriter=new StreamWriter(mStream);
			// Sends each write at once, so prompts and responses reach the client without an
			// explicit flush.
			mWriter.AutoFlush = true;
		}

		public bool Connected 
		{
			get
			{
				try 
				{
					// Poll reports the socket as readable both when data is waiting and when the
					// peer has closed; readable with zero bytes available means closed.
					return !(mSocket.Poll(1, SelectMode.SelectRead) && mSocket.Available == 0);
				}
				catch (SocketException) { return false; }
			} 
		}

		public string ReadLine()
		{
			// Blocks until a full line arrives; returns null at the end of the stream.
			return mReader.ReadLine();
		}
		
		public void WriteLine(string line)
		{
			mWriter.WriteLine(line);
		}
		
		public void Write(string output)
		{
			mWriter.Write(output);
		}

		public void Close()
		{
			mStream.Close();
		}

		public void CloseSocket()
		{
			mSocket.Close ();
		}
		public string RemoteEndPointStr{ get {return mSocket.RemoteEndPoint.ToString();} }
	}
}
