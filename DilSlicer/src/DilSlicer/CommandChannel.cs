/*
 * Fetches operator commands from a socket listener first and falls back to a single console
 * keypress, mapping each to a DilCommand. GetCommand records where the current command came from
 * in _waitingState. SendResponse uses that state to route the reply to the socket, to the console,
 * or nowhere. Every raw command and response is also copied to a dump stream opened for each
 * write, and dump failures go to the error logger.
 */
using BRIRIREX.Stream.Interfaces;
using BRIRIREX.Logger.Interfaces;
using SocketComm;
using System;

namespace DilSlicer
{
    class CommandChannel
    {
        private readonly IListener _theListener;
        private readonly IOutstreamProvider _commandDumpProvider;
        private readonly IInfoLogger _errorLogger;
        /// <summary>
        /// GetCommand sets this before each poll and SendResponse reads it, so a response must
        /// follow the GetCommand call that produced its command.
        /// </summary>
        private WaitingState _waitingState;
        
        public CommandChannel(IListener aListener,
            IOutstreamProvider osProvider,
            IInfoLogger logger)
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

        public DilCommand GetCommand(out string commandData)
        {
            commandData = "";
            // The state is set before polling so that an empty socket message, which is answered
            // inside GetSocketCommand, gets its reply sent back to the socket.
            _waitingState = WaitingState.WaitingForSocketResponse;
            var cmd = GetSocketCommand(out commandData);
            if (DilCommand.None == cmd)
            {
                _waitingState = WaitingState.NotWaiting;
                // Keyboard commands leave the state NotWaiting, so responses to them are only
                // dumped. The exception is GetStatus, whose reply is printed to the console.
                cmd = GetCLCommand();              
                if (DilCommand.GetStatus == cmd)
                {
                    _waitingState = WaitingState.WaitingForCommandLineResponse;
                }
            }

            return cmd;
        }
        
        private DilCommand GetSocketCommand(out string commandData)
        {
            DilCommand command = DilCommand.None;
            string cmd = "";
            commandData = "";
            if (_theListener.GetCommand(out cmd))
            {
                // The raw text is dumped before trimming, so the dump shows exactly what arrived.
                DumpCommand(cmd);
                cmd = cmd.Trim();
                // Matching ignores case after trimming, so " pause " and "PAUSE" both yield Pause.
                // Any other non-empty text becomes Invalid.
                if (String.Equals(cmd, "Abort", StringComparison.OrdinalIgnoreCase))
                {
                    command = DilCommand.Abort;
                }
                else if (String.Equals(cmd, "Pause", StringComparison.OrdinalIgnoreCase))
                {
                    command = DilCommand.Pause;
                }
                else if (String.Equals(cmd, "Resume", StringComparison.OrdinalIgnoreCase))
                {
                    command = DilCommand.Resume;
                }
                else if (String.Equals(cmd, "GetStatus", StringComparison.OrdinalIgnoreCase))
                {
                    command = DilCommand.GetStatus;
                }
                else if (String.Equals(cmd, "Refresh", StringComparison.OrdinalIgnoreCase))
                {
                    command = DilCommand.Refresh;
                }
                else if(cmd != "")
                {
                    command = DilCommand.Invalid;
                }
                else
                {
                    // An empty message gets an empty reply and returns None, which lets GetCommand
                    // go on to check the keyboard.
                    SendResponse("");
                }
            }
            return command;
        }

        public void SendResponse(string response)
        {
            DumpCommand(response);
            if (WaitingState.WaitingForSocketResponse == _waitingState)
            {
                _theListener.SendResponse(response);

            }
            else if (WaitingState.WaitingForCommandLineResponse == _waitingState)
            {
                System.Console.WriteLine(response);

            }

        }

        private DilCommand GetCLCommand()
        {
            DilCommand command = DilCommand.None;

            if (System.Console.KeyAvailable)
            {
                // ReadKey does not wait here because KeyAvailable was checked first. The key is
                // uppercased, so 'p' and 'P' both mean Pause, and unmapped keys give None.
                var key = System.Console.ReadKey();
                var k = key.KeyChar;
                var ks = k.ToString().ToUpper();
                DumpCommand(ks);

                switch (ks)
                {
                    case "A":
                        command = DilCommand.Abort;
                        break;
                    case "P":
                        command = DilCommand.Pause;
                        break;
                    case "R":
                        command = DilCommand.Resume;
                        break;
                    case "S":
                        command = DilCommand.GetStatus;
                        break;
                    case "H":
                        command = DilCommand.Refresh;
                        break;
                }
            }
            return command;
        }

        private void DumpCommand(string cmd) 
        {
            try
            {
                using (IOutStream os = _commandDumpProvider.ProvideStream())
                {
                    if (os != null)
                    {
                        os.WriteLine(cmd);
                    }
                }
            }
            catch (Exception e)
            {
                // Dump failures are logged rather than thrown, so they do not interrupt command
                // handling.
                _errorLogger.LogData("Command Dump failed with error: " + e.Message);
            }

        }
    }
}
