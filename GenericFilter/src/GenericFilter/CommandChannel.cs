/*
 * Polls for control commands, first from a socket listener and then from single console keys, and
 * sends replies back to whichever source asked. GetCommand records in _waitingState where a reply
 * should go, and SendResponse reads it, so a response must follow the GetCommand call it answers.
 * Every received command and outgoing response is also written to a dump stream.
 */
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;
using SocketComm;

namespace GenericFilter
{
	internal class CommandChannel
	{
		// channels that commands can come from
		private readonly IListener _theListener;
		/// <summary>
		/// SendResponse delivers text only in the two waiting-for-response states; in NotWaiting
		/// the response is only dumped.
		/// </summary>
		private WaitingState _waitingState;

		private readonly IOutstreamProvider _commandDumpProvider;
		private readonly IInfoLogger _errorLogger;

		public CommandChannel(IListener aListener, IOutstreamProvider osProvider, IInfoLogger logger)
		{
			_theListener = aListener;
			_commandDumpProvider = osProvider;
			_errorLogger = logger;
			_waitingState = WaitingState.NotWaiting;
		}

		public void SocketShutdown()
		{
			_theListener.Shutdown();
		}

		public FilterCommand GetCommand(out string commandData)
		{
			commandData = "";
			// This is set before polling so that a command arriving from the socket keeps replies
			// routed there. It is reset only when the socket yields nothing.
			_waitingState = WaitingState.WaitingForSocketResponse;

			var c = GetSocketCommand(out commandData);
			if (c == FilterCommand.None)
			{
				_waitingState = WaitingState.NotWaiting;
				c = GetCLCommand();
				// Other console commands leave the state at NotWaiting, so replies to them are
				// only dumped.
				if (c == FilterCommand.GetStatus) //need to respond to a status request via CL
				{
					_waitingState = WaitingState.WaitingForCommandLineResponse;
				}
			}
			return c;
		}

		private FilterCommand GetSocketCommand(out string commandData)
		{
			var c = FilterCommand.None;
			var message = "";
			commandData = "";
			if (_theListener.GetCommand(out message))
			{
				DumpCommand(message);
				message = message.Trim();

				if (string.Equals(message, "Abort", System.StringComparison.OrdinalIgnoreCase))
				{
					c = FilterCommand.Abort;
				}
				else if (string.Equals(message, "Pause", System.StringComparison.OrdinalIgnoreCase))
				{
					c = FilterCommand.Pause;
				}
				else if (string.Equals(message, "Resume", System.StringComparison.OrdinalIgnoreCase))
				{
					c = FilterCommand.Resume;
				}
				else if (string.Equals(message, "GetStatus", System.StringComparison.OrdinalIgnoreCase))
				{
					c = FilterCommand.GetStatus;
				}
				else if (string.Equals(message, "Refresh", System.StringComparison.OrdinalIgnoreCase))
				{
					c = FilterCommand.Refresh;
				}
				else if (!string.Equals(message, ""))
				{
					c = FilterCommand.Invalid;
				}
				else
				{
					_theListener.Clear(); // empty message- likely just connection test
				}
			}

			return c;
		}

		public void SendResponse(string response)
		{
			DumpCommand(response);
			if (_waitingState == WaitingState.WaitingForSocketResponse)
			{
				_theListener.SendResponse(response);
			}
			else if (_waitingState == WaitingState.WaitingForCommandLineResponse)
			{
				System.Console.WriteLine(response);
			}
		}

		private FilterCommand GetCLCommand()
		{
			var command = FilterCommand.None;
			if (System.Console.KeyAvailable)
			{
				var theKeyIDunno = System.Console.ReadKey();
				// Keys are matched case-insensitively as A, P, R, S and H. Any other key is
				// consumed but yields None.
				var c = theKeyIDunno.KeyChar.ToString().ToUpper();
				DumpCommand(c);

				switch (c)
				{
					case "A":
						command = FilterCommand.Abort;
						break;
					case "P":
						command = FilterCommand.Pause;
						break;
					case "R":
						command = FilterCommand.Resume;
						break;
					case "S":
						command = FilterCommand.GetStatus;
						break;
					case "H":
						command = FilterCommand.Refresh;
						break;
					default:
						command = FilterCommand.None;
						break;
				}
			}

			return command;
		}

		private void DumpCommand(string cmd)
		{
			// Dump failures are logged rather than rethrown, so command handling continues without
			// the dump.
			try
			{
				using (var dumpStream = _commandDumpProvider.ProvideStream())
				{
					if (dumpStream != null)
					{
						dumpStream.WriteLine(cmd);
					}
				}
			}
			catch (System.Exception e)
			{
				_errorLogger.LogData("Command Dump failed with error: " + e.Message);
			}
		}
	}
}
