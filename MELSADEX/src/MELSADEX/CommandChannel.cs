/*
 * Polls for control commands from a socket listener first and from the console keyboard second,
 * and routes each reply back to the source that asked. GetCommand records that source in
 * waitingState and SendResponse reads it, so a reply must be sent before the next GetCommand call.
 * Every received command and every reply is written through the dump stream provider. A dump
 * failure goes to the error logger instead of being thrown.
 */
using System;
using System.Net;

using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;
using SocketComm;

namespace MELSADEX
{
    class CommandChannel
    {
        private static readonly IPAddress IP_ADDRESS;

        static CommandChannel()
        {
            byte[] address = new byte[4];
            address[0] = (byte)127;
            address[1] = (byte)0;
            address[2] = (byte)0;
            address[3] = (byte)1;
            IP_ADDRESS = new IPAddress(address);
        }

        private readonly IListener theListener;
        /// <summary>
        /// With WaitingForSocketResponse, replies go to the listener; with
        /// WaitingForCommandLineResponse, they are printed; with NotWaiting, they are only dumped.
        /// </summary>
        private WaitingState waitingState;
        private readonly IOutstreamProvider commandDumpProvider;
        private readonly IInfoLogger errorLogger;

        public CommandChannel(IListener aListener, IOutstreamProvider osProvider, IInfoLogger logger)
        {
            theListener = aListener;
            commandDumpProvider = osProvider;
            errorLogger = logger;
            waitingState = WaitingState.NotWaiting;
        }

        public void SocketShutdown()
        {
            theListener.Shutdown();
        }

        public MELSADEXCommand GetCommand(out string commandData)
        {
            commandData = "";
            // The state is set before polling so that any socket command, including Invalid, is
            // answered over the socket.
            waitingState = WaitingState.WaitingForSocketResponse;
            MELSADEXCommand retVal = GetSocketCommand(out commandData);
            if (retVal == MELSADEXCommand.None)
            {
                // The keyboard is polled only when the socket had nothing, and only a console
                // GetStatus gets a printed reply.
                waitingState = WaitingState.NotWaiting;
                retVal = GetCLCommand();
                if(retVal == MELSADEXCommand.GetStatus)
                {
                    waitingState = WaitingState.WaitingForCommandLineResponse;
                }
            }

            return retVal;
        }

        private MELSADEXCommand GetSocketCommand(out string commandData)
        {
            MELSADEXCommand retVal = MELSADEXCommand.None;
            string iCmd = "";
            commandData = "";


            if ( theListener.GetCommand( out iCmd ) )
            {
                // The raw text is dumped before it is trimmed and matched.
                DumpCommand(iCmd);
                iCmd = iCmd.Trim();

                // Matching ignores case and surrounding whitespace, so " pause " gives Pause.
                if(string.Equals( iCmd, "Abort", StringComparison.OrdinalIgnoreCase))
                {
                    retVal = MELSADEXCommand.Abort;
                }
                else if(string.Equals(iCmd, "Pause", StringComparison.OrdinalIgnoreCase))
                {
                    retVal = MELSADEXCommand.Pause;
                }
                else if (string.Equals(iCmd, "Resume", StringComparison.OrdinalIgnoreCase))
                {
                    retVal = MELSADEXCommand.Resume;
                }
                else if (string.Equals(iCmd, "GetStatus", StringComparison.OrdinalIgnoreCase))
                {
                    retVal = MELSADEXCommand.GetStatus;
                }
                else if (string.Equals(iCmd, "Refresh", StringComparison.OrdinalIgnoreCase))
                {
                    retVal = MELSADEXCommand.Refresh;
                }
                else if (iCmd != "")
                {
                    retVal = MELSADEXCommand.Invalid;
                }
            }

            return retVal;
        }

        public void SendResponse(string response)
        {
            DumpCommand(response);
            if (waitingState == WaitingState.WaitingForSocketResponse)
            {
                theListener.SendResponse(response);
            }
            else if (waitingState == WaitingState.WaitingForCommandLineResponse)
            {
                Console.WriteLine(response);
            }
        }

        public MELSADEXCommand GetCLCommand()
        {
            MELSADEXCommand retVal = MELSADEXCommand.None;
            // KeyAvailable keeps this from blocking. ReadKey without intercept echoes the key to
            // the console.
            if (Console.KeyAvailable)
            {
                char kChar = Console.ReadKey().KeyChar;
                // Upper-casing makes a and A both mean Abort. Any other key gives None but is
                // still dumped.
                string input = kChar.ToString().ToUpper();
                DumpCommand(input);
                switch (input)
                {
                    case "A":
                        retVal = MELSADEXCommand.Abort;
                        break;
                    case "P":
                        retVal = MELSADEXCommand.Pause;
                        break;
                    case "R":
                        retVal = MELSADEXCommand.Resume;
                        break;
                    case "G":
                        retVal = MELSADEXCommand.GetStatus;
                        break;
                    case "F":
                        retVal = MELSADEXCommand.Refresh;
                        break;
                }
            }
            return retVal;
        }

        void DumpCommand(string cmd)
        {
            try
            {
                // A new stream is requested for each dump, and a null stream means nothing is
                // written.
                using (IOutStream os = commandDumpProvider.ProvideStream())
                {
                    if (os != null)
                    {
                        os.WriteLine(cmd);
                    }
                }
            }
            catch (Exception e)
            {
                errorLogger.LogData("Command Dump failed with error: " + e.Message);
            }
        }

    }
}
