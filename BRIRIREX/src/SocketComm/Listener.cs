using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SocketComm.Interfaces;

namespace SocketComm
{
	/// <summary>
	/// Passes lines read from the socket to the main thread through a queue. All queue access is
	/// under Monitor on the list.
	/// </summary>
	public class Listener : IListener
	{
		// only set up for a single app instance to access the socket.
		static int MAX_CLIENTS = 1;

		bool showPrompt;
		readonly INetworkListener listener;
		readonly List<Command> commands;
		List<Task> tasks;
		readonly CancellationTokenSource tokenSource;
		CancellationToken ct;

		public Listener(INetworkListener nwListener, bool _showPrompt)
		{
			showPrompt = _showPrompt;

			commands = new List<Command> ();

			listener = nwListener;

			// Listening starts in the constructor, so a port that is already bound fails here.
			listener.Start ();

			tokenSource = new CancellationTokenSource();
			ct = tokenSource.Token;
			tasks = new List<Task> ();

			for (int i = 0; i < MAX_CLIENTS; i++)
			{
				Task t = new Task (Service, tokenSource.Token, TaskCreationOptions.LongRunning);
				t.Start ();
				tasks.Add (t);
			}
		}

		public void Shutdown()
		{
			tokenSource.Cancel ();
			tasks.Clear ();
			ShutdownServer ();
		}

		/// <summary>
		/// Only the head of the queue is visible. It stays there until answered, so repeated calls
		/// return the same command until SendResponse.
		/// </summary>
		public bool GetCommand(out string command)
		{
			command = "";
			Monitor.Enter (commands);
			bool got = false;
			if (commands.Count > 0 && commands[0].Holdoff)
			{
				command = commands [0].Cmd;
				got = true;
			}
			Monitor.Exit (commands);
			return got;
		}

		public void SendResponse(string response)
		{
			// An empty response becomes "*", so the client always receives a non-empty line.
			if (response == "")
			{
				response = "*"; // mark end
			}
			Monitor.Enter (commands);
			if (commands.Count > 0)
			{
				// Respond clears holdoff, which lets ReceiveResponse collect the answer and
				// dequeue it.
				commands [0].Respond (response);
			}
			Monitor.Exit (commands);
		}

		public void Clear()
		{
			Monitor.Enter (commands);
			if (commands.Count > 0)
			{
				commands [0].Clear ();
			}
			Monitor.Exit (commands);
		}

		void ShutdownServer()
		{
			listener.Stop ();
		}

		Guid RecordCommand(string command)
		{
			Monitor.Enter (commands);
			Command cmd = new Command (command);
			Guid cmdId = cmd.CommandId;
			commands.Add (cmd);
			Monitor.Exit (commands);
			Thread.Sleep (10);
			return cmdId;
		}

		/// <summary>
		/// Polls every 10 ms. It returns only when its own command is at the head and has been
		/// answered, and then it removes that command.
		/// </summary>
		void ReceiveResponse(ref string response, Guid responseId)
		{
			// wait until response is ready for our command
			bool wait = true;
			while (wait)
			{
				Monitor.Enter (commands);
				if (commands.Count > 0 && commands[0].CommandId == responseId && !commands[0].Holdoff)
				{
					response = commands [0].Response;
					commands.RemoveAt (0);
					wait = false;
				}
				Monitor.Exit (commands);
				Thread.Sleep (10);
			}
		}
		
		/// <summary>
		/// Service this instance.
		/// </summary>
		void Service()
		{
			// Check for cancellation before blocking on Accept().
			ct.ThrowIfCancellationRequested();

			while (true)
			{
				ISocketStream stm = listener.AcceptConnection();
				
				// Read at accept time: after a reset from the peer the remote end point is gone.
				string remoteEndPoint = stm.RemoteEndPointStr;
				Console.WriteLine("Connected: {0}", remoteEndPoint);
				
				try
				{
					do
					{
						if (ct.IsCancellationRequested)
						{
							break;
						}
						if (showPrompt)
							stm.Write(">");
						// ReadLine returns null at end of stream, so nothing is queued for a
						// closed connection.
						string response = stm.ReadLine();

						if (response != null)
						{
							Guid cmdId = RecordCommand (response);
							string res = "";
							ReceiveResponse (ref res, cmdId);
							stm.WriteLine (res); // interpret command and get response
						}

					} while (stm.Connected);
					
					stm.Close();
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
				
				Console.WriteLine("Disconnected: {0}", remoteEndPoint);
				
				stm.CloseSocket();
			}
		}

		/// <summary>
		/// command class maintains thread communication.
		/// </summary>
		private class Command
		{
			/// <summary>
			/// holdoff is true from creation until Respond or Clear. The fields are read and
			/// written under the Listener's lock.
			/// </summary>
			bool holdoff;
			string theCmd;
			string theResponse;
			readonly Guid theCommandId;

			/// <summary>
			/// Initializes a new instance of the <see cref="Listener+Command"/> class.
			/// All Commands are put through a holdoff state to allow for command 
			/// list processing at a later time.
			/// </summary>
			/// <param name="cmd">Cmd.</param>
			public Command(string cmd) 
			{
				theCmd = cmd;
				holdoff = true;
				theCommandId = Guid.NewGuid ();
			}

			/// <summary>
			/// Sets the response data and exits the holdoff wait state
			/// </summary>
			/// <param name="res">Response.</param>
			public void Respond(string res)
			{
				theCmd = "";
				theResponse = res;
				holdoff = false;
			}

			public void Clear() { holdoff = false; }

			public string Cmd{ get{ return theCmd; }}
			public string Response{ get{ return theResponse;}}
			public bool Holdoff { get { return holdoff; }}
			public Guid CommandId{ get { return theCommandId; } }

		}

	}

}
