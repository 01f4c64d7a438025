/*
 * Accepts control commands for the merge either from a socket listener or from single key presses
 * on the console, maps them to MergeDatCommand values, and sends replies back to whichever source
 * asked. GetCommand polls the socket first and falls back to the keyboard only when the socket
 * gave nothing. The waiting state it leaves behind decides where SendResponse writes. Every
 * received command and response is also echoed to a dump stream, and dump failures are logged
 * rather than thrown.
 */
using System;
using System.Net;
using System.Net.Sockets;
using BRIRIREX.Stream.Interfaces;
using SocketComm;
using BRIRIREX.Logger.Interfaces;

namespace MergeDat
{
    enum WaitingState { NotWaiting = 0, WaitingForSocketResponse, WaitingForCommandLineResponse }
    class CommandChannel
    {
        static private System.Net.IPAddress IP_ADDRESS;
        private readonly IListener theListener;
        /// <summary>
        /// Set by GetCommand and read by SendResponse, so a response must follow the GetCommand
        /// call it answers.
        /// </summary>
        WaitingState waitingState;
        private readonly IOutstreamProvider commandDumpProvider;
        private readonly IInfoLogger errorLogger;

        static CommandChannel()
        {
            IP_ADDRESS = new System.Net.IPAddress(new byte[] { 127, 0, 0, 1 });
        }

        public CommandChannel(IListener aListener, IOutstreamProvider osProvider, IInfoLogger logger)
        {
            theListener = aListener;
            commandDumpProvider = osProvider;
            errorLogger = logger;
            waitingState = WaitingState.NotWaiting;
        }

        public void SocketShutdown() { theListener.Shutdown(); }


        public MergeDatCommand GetCommand(out string commandData)
        {
            commandData = "";
            waitingState = WaitingState.WaitingForSocketResponse;
            MergeDatCommand theCommand = GetSocketCommand(out commandData);
            // None means the listener had no command or sent only whitespace. Unrecognised
            // non-empty text gives Invalid, which stays with the socket and does not fall back to
            // the keyboard.
            if (theCommand == MergeDatCommand.None)
            {
                waitingState = WaitingState.NotWaiting;
                theCommand = GetCLCommand();
                // Console replies are expected only for GetStatus. Other keyboard commands leave
                // the state at NotWaiting, so their responses are only dumped.
                if (theCommand == MergeDatCommand.GetStatus)
                    waitingState = WaitingState.WaitingForCommandLineResponse;
            }
            return theCommand;
        }    
                
        private MergeDatCommand GetSocketCommand(out string commandData)
        {
            MergeDatCommand theCommand = MergeDatCommand.None;
            string command = "";
            commandData = "";
            if(theListener.GetCommand(out command))
            {
                DumpCommand(command);
                // The raw text is dumped before trimming. Matching ignores case, so " pause "
                // gives Pause.
                command = command.Trim();
                if (String.Equals(command, "Abort", StringComparison.OrdinalIgnoreCase))
                    theCommand = MergeDatCommand.Abort;
                else if (String.Equals(command, "Pause", StringComparison.OrdinalIgnoreCase))
                    theCommand = MergeDatCommand.Pause;
                else if (String.Equals(command, "Resume", StringComparison.OrdinalIgnoreCase))
                    theCommand = MergeDatCommand.Resume;
                else if (String.Equals(command, "GetStatus", StringComparison.OrdinalIgnoreCase))
                    theCommand = MergeDatCommand.GetStatus;
                else if(String.Equals(command, "Refresh", StringComparison.OrdinalIgnoreCase))
                    theCommand = MergeDatCommand.Refresh;
                else if (command != "")
                    theCommand = MergeDatCommand.Invalid;
            }

            return theCommand;
        }



        public void SendResponse(string response)
        {
            DumpCommand(response);
            if (waitingState == WaitingState.WaitingForSocketResponse)
                theListener.SendResponse(response);
            else if (waitingState == WaitingState.WaitingForCommandLineResponse)
                Console.WriteLine(response);
        }

        public MergeDatCommand GetCLCommand()
        {
            MergeDatCommand theCommand = MergeDatCommand.None;
            // KeyAvailable keeps the poll non-blocking; ReadKey then echoes the pressed key to the
            // console.
            if (Console.KeyAvailable)
            {
                ConsoleKeyInfo keyPress = Console.ReadKey();
                char theChar = keyPress.KeyChar;
                // Upper-casing makes p and P equivalent. Any other key is dumped but yields None.
                string command = theChar.ToString().ToUpper();

                DumpCommand(command);
                switch (command)
                {
                    case "A":
                        theCommand = MergeDatCommand.Abort;
                        break;
                    case "P":
                        theCommand = MergeDatCommand.Pause;
                        break;
                    case "R":
                        theCommand = MergeDatCommand.Resume;
                        break;
                    case "F":
                        theCommand = MergeDatCommand.Refresh;
                        break;
                    case "G":
                        theCommand = MergeDatCommand.GetStatus;
                        break;
                }
            }
            return theCommand;
        }

        private void DumpCommand(string cmd)
        {
            try
            {
                // A new dump stream is opened for each entry, so each command or response is
                // written and released on its own.
                using (IOutStream dumpStream = commandDumpProvider.ProvideStream())
                    dumpStream.WriteLine(cmd);
            }
            catch(Exception E)
            {
                errorLogger.LogData("Command Dump failed with error: " + E.Message);
            }
        }
    }
}
