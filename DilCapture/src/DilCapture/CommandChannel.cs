/*
 * Polls once per call for a control command and routes the reply back to its source. A command
 * from the socket listener takes precedence, and a single console keypress is the fallback.
 * GetCommand records the source in waitingState, and SendResponse reads that state to choose
 * between the listener and the console, so a response must follow the GetCommand that produced its
 * command. Every command text and response is also written to a dump stream, and failures there
 * are logged rather than thrown.
 */
using System;
using System.Net;
using SocketComm;

namespace DilCapture
{
   internal class CommandChannel
   {
       private readonly BRIRIREX.Stream.Interfaces.IOutstreamProvider commandDumpProvider;
       private readonly BRIRIREX.Logger.Interfaces.IInfoLogger errorLogger;

       public CommandChannel(IListener aListener, BRIRIREX.Stream.Interfaces.IOutstreamProvider osProvider, BRIRIREX.Logger.Interfaces.IInfoLogger logger)
       {
           theListener = aListener;
           commandDumpProvider = osProvider;
           errorLogger = logger;
           waitingState = WaitingState.NotWaiting;
       }

       public void SocketShutdown()
       {
           if (theListener != null)
           {
               theListener.Shutdown();
           }
       }

       /// <summary>
       /// The keyboard is read only when no socket command is pending. A keyboard command other
       /// than GetStatus leaves the state NotWaiting, so SendResponse only dumps the reply to it.
       /// </summary>
       public DilCommand GetCommand(out string commandData)
       {
           commandData = "";
           // The state is set before the socket read so that any socket command, including
           // Invalid, is answered over the socket.
           waitingState = WaitingState.WaitingForSocketResponse;
           DilCommand command = GetSocketCommand(out commandData);
           if (command == DilCommand.None)
           {
               waitingState = WaitingState.NotWaiting;
               command = GetCLCommand();
               if (command == DilCommand.GetStatus)
               {
                   waitingState = WaitingState.WaitingForCommandLineResponse;
               }
           }

           return command;
       }

       /// <summary>
       /// The listener keeps returning the same pending text on every poll until SendResponse or
       /// Clear releases it, so the caller must answer each non-None result.
       /// </summary>
       private DilCommand GetSocketCommand(out string commandData)
       {
           var command = DilCommand.None;

           commandData = "";

           if (theListener != null)
           {
               var cmdString = "";
               if (theListener.GetCommand(out cmdString))
               {
                   DumpCommand(cmdString);
                   // The raw text is dumped before trimming, so the dump keeps the exact text that
                   // was received.
                   cmdString = cmdString.Trim();

                   if (string.Equals(cmdString, "Abort", StringComparison.OrdinalIgnoreCase))
                   {
                       command = DilCommand.Abort;
                   }

                   else if (string.Equals(cmdString, "Pause", StringComparison.OrdinalIgnoreCase))
                   {
                       command = DilCommand.Pause;
                   }

                   else if (string.Equals(cmdString, "Resume", StringComparison.OrdinalIgnoreCase))
                   {
                       command = DilCommand.Resume;
                   }
                   else if (string.Equals(cmdString, "GetStatus", StringComparison.OrdinalIgnoreCase))
                   {
                       command = DilCommand.GetStatus;
                   }
                   else if (cmdString.IndexOf("AddData", 0, StringComparison.OrdinalIgnoreCase) == 0)
                   {
                       // "AddData" is seven characters and index 7 is taken as a separator. For
                       // example, "AddData {\"a\":1}" yields "{\"a\":1}", and "AddDataX" yields
                       // "". The prefix match ignores case.
                       commandData = cmdString.Length > 8 ? cmdString.Substring(8) : "";
                       command = DilCommand.AddData;
                   }
                   else if (cmdString != "")
                       command = DilCommand.Invalid;
                   else
                   {
                       // An empty line is released without a response so that the listener can
                       // move on. The command stays None, so the keyboard is polled in the same
                       // call.
                       theListener.Clear();
                   }
               }
           }
           return command;
       }

       public void SendResponse(string response)
       {
           DumpCommand(response);
           // In the NotWaiting state the response is only dumped.
           if (waitingState == WaitingState.WaitingForSocketResponse)
           {
               theListener.SendResponse(response);
           }
           else if (waitingState == WaitingState.WaitingForCommandLineResponse)
           {
               Console.WriteLine(response);
           }
       }

       public DilCommand GetCLCommand()
       {
           var command = DilCommand.None;

           // KeyAvailable does not block, so polling costs nothing when no key was pressed.
           // ReadKey echoes the key to the console.
           if (Console.KeyAvailable)
           {
               var ch = Console.ReadKey().KeyChar;
               // Upper-casing lets lowercase keys match. Unmapped keys are still dumped but give
               // None.
               var cl = ch.ToString().ToUpper();

               DumpCommand(cl);

               switch (cl)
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
                   case "G":
                       command = DilCommand.GetStatus;
                       break;
                   default:
                       break;
               }
           }
           return command;
       }

       private void DumpCommand(string cmd)
       {
           try
           {
               // A stream is obtained and disposed for each dumped line.
               using (var os = commandDumpProvider.ProvideStream())
               {
                   if (os != null)
                   {
                       os.WriteLine(cmd);
                   }
               }
           }
           catch (System.Exception e)
           {
               errorLogger.LogData("Command Dump failed with error: " + e.Message);
           }
       }


       private static IPAddress IP_ADDRESS = new IPAddress(new byte[] { 127, 0, 0, 1 });
       private readonly IListener theListener;
       private WaitingState waitingState;
   } 
}
