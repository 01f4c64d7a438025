/*
 * Polls for operator commands, first from a socket listener and then from single console keys, and
 * routes replies back to whichever source asked. GetCommand sets waitingState, and SendResponse
 * reads it to choose the socket, the console or neither. A response sent after GetCommand
 * therefore goes to the source of the last command. Every command received and every response sent
 * is also written to a dump stream, and failures of that dump are logged rather than thrown.
 */
using System;
using System.Net;
using SocketComm;
using BRIRIREX.Stream.Interfaces;
using BRIRIREX.Logger.Interfaces;

namespace MELSADEX
{
    class CommandChannel
    {
        static IPAddress IP_ADDRESS;
        readonly IListener theListener;
        WaitingState waitingState;
        readonly IOutstreamProvider commandDumpProvider;
        readonly IInfoLogger errorLogger;

        static CommandChannel()
        {
            Byte[] ip = new Byte[4];
            ip[0] = 127;
            // Bytes 1 and 2 stay zero, giving the loopback address 127.0.0.1.
            ip[3] = 1;
            IP_ADDRESS = new IPAddress(ip);
        }

        public CommandChannel(IListener aListener, IOutstreamProvider osProvider, IInfoLogger logger)
        {
            theListener = aListener;
            commandDumpProvider = osProvider;
            errorLogger = logger;
            // Until the first GetCommand, responses go only to the dump.
            waitingState = WaitingState.NotWaiting;
        }

        public void SocketShutdown()
        {
            theListener.Shutdown();
        }

        public MELSADEXCommand GetCommand(out String commandData)
        {
            // try commands from both sockets and terminal input
            commandData = "";
            // Set before polling so the immediate replies below go to the socket. It stays set
            // after return, so later SendResponse calls also reach the socket.
            waitingState = WaitingState.WaitingForSocketResponse;
            MELSADEXCommand result = GetSocketCommand(out commandData);         
            if (result == MELSADEXCommand.None)
            {
                // With no socket command, responses go nowhere except the dump unless the console
                // asks for status.
                waitingState = WaitingState.NotWaiting;
                result = GetCLCommand();
                // Only a console GetStatus routes later responses to the console. Other keys leave
                // responses going only to the dump.
                if (result == MELSADEXCommand.GetStatus)
                    waitingState = WaitingState.WaitingForCommandLineResponse;
            }
            else if (result == MELSADEXCommand.Abort)
            {
                SendResponse("Aborting");
            }
            else if (result == MELSADEXCommand.Invalid)
            {
                SendResponse("Invalid Command");
            }
            else
            {
                // Recognised socket commands other than Abort get an empty reply as
                // acknowledgement.
                SendResponse("");
            }
            return result;
        }

        private MELSADEXCommand GetSocketCommand(out String commandData)
        {
            // None means nothing arrived or the trimmed text was empty.
            MELSADEXCommand result = MELSADEXCommand.None;
            String command = "";

            commandData = "";

            if (theListener.GetCommand(out command))
            {
                // The raw text is dumped before trimming, so the dump shows exactly what arrived.
                DumpCommand(command);

                command = command.Trim();
                // Matching ignores case after trimming, so " abort " becomes Abort.
                if (String.Equals(command, "Abort", StringComparison.OrdinalIgnoreCase))
                    result = MELSADEXCommand.Abort;
                else if (String.Equals(command, "Pause", StringComparison.OrdinalIgnoreCase))
                    result = MELSADEXCommand.Pause;
                else if (String.Equals(command, "Resume", StringComparison.OrdinalIgnoreCase))
                    result = MELSADEXCommand.Resume;
                else if (String.Equals(command, "GetStatus", StringComparison.OrdinalIgnoreCase))
                    result = MELSADEXCommand.GetStatus;
                else if (String.Equals(command, "Refresh", StringComparison.OrdinalIgnoreCase))
                    result = MELSADEXCommand.Refresh;
                else if (command != "")
                {
                    // Any other non-empty text is Invalid, which GetCommand answers with "Invalid
                    // Command".
                    result = MELSADEXCommand.Invalid;
                }
            }
            return result;
        }

        public void SendResponse(String response)
        {
            // Dumped whatever the waiting state, even when the reply itself is sent nowhere.
            DumpCommand(response);

            if (waitingState == WaitingState.WaitingForSocketResponse)
                theListener.SendResponse(response);
            else if (waitingState == WaitingState.WaitingForCommandLineResponse)
                Console.WriteLine(response);

        }

        public MELSADEXCommand GetCLCommand()
        {
            MELSADEXCommand result = MELSADEXCommand.None;
            // KeyAvailable keeps this poll non-blocking; ReadKey is called only when a key is
            // waiting.
            if (Console.KeyAvailable)
            {
                // ReadKey without intercept echoes the pressed key to the console.
                ConsoleKeyInfo readKey = Console.ReadKey();
                Char keyChar = readKey.KeyChar;
                // Upper-casing makes "a" and "A" both mean Abort.
                String command = keyChar.ToString().ToUpper();
                DumpCommand(command);

                // Keys other than A, P, R, F and G leave the result as None.
                switch (command)
                {
                    case "A":
                        result = MELSADEXCommand.Abort;
                        break;
                    case "P":
                        result = MELSADEXCommand.Pause;
                        break;
                    case "R":
                        result = MELSADEXCommand.Resume;
                        break;
                    case "F":
                        result = MELSADEXCommand.Refresh;
                        break;
                    case "G":
                        result = MELSADEXCommand.GetStatus;
                        break;
                }
            }
            return result;
        }

        private void DumpCommand(String cmd)
        {
            try
            {
                // A new stream is requested and disposed for every line.
                using (IOutStream os = commandDumpProvider.ProvideStream())
                {
                    os.WriteLine(cmd);
                }
            }
            catch (Exception e)
            {
                // Dump failures are logged, not thrown, so a broken dump stream does not stop
                // command handling.
                errorLogger.LogData("Command Dump failed with error: " + e.Message);
            }
        }
    }
}
