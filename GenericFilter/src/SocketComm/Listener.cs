/*
 * Runs a line-based socket server that passes each received line to a polling caller and sends
 * back that caller's answer. A background service task accepts a client and records each line as a
 * Command in a shared list guarded by a Monitor lock. It then polls until that command is
 * answered. The caller polls GetCommand, answers with SendResponse or Clear, and the service task
 * removes the answered command and writes the response to the client. Only the front of the list
 * is ever read or answered.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SocketComm.Interfaces;

namespace SocketComm
{
    public class Listener : IListener
    {
        /// <summary>
        /// Holdoff is true while the command waits for an answer. Respond or Clear sets it false,
        /// which lets the waiting service task collect the result.
        /// </summary>
        class Command
        {
            bool holdoff;
            string theCmd;
            string theResponse;
            private readonly Guid theCommandId;

            public Command( string cmd )
            {
                theCmd = cmd;
                holdoff = true;
                theCommandId = Guid.NewGuid();
            }

            public void Respond( string res )
            {
                // After answering, Cmd reads as empty.
                theCmd = "";
                theResponse = res;
                holdoff = false;
            }

            public void Clear()
            {
                // Releases the waiting task without setting a response, so it collects an unset
                // (null) Response.
                holdoff = false;
            }

            public string Cmd
            {
                get { return theCmd;}
            }

            public string Response
            {
                get { return theResponse; }
            }

            public bool Holdoff
            {
                get { return holdoff; }
            }

            public Guid CommandId
            {
                get { return theCommandId; }
            }
        }

        private bool showPrompt;
        private readonly INetworkListener listener;

        private readonly List<Command> commands;
        private List<Task> tasks;
        /// <summary>
        /// Sets how many service tasks are started; each one serves a single connected client at a
        /// time.
        /// </summary>
        private static int MAX_CLIENTS = 1;
        private readonly CancellationTokenSource tokenSource;
        private CancellationToken ct;
 

        public Listener( INetworkListener nwListener, bool _showPrompt )
        {
            showPrompt = _showPrompt;
            commands = new List<Command>();
            listener = nwListener;
            listener.Start();

            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;

            tasks = new List<Task>();
            for( var i = 0; i < MAX_CLIENTS; i++ )
            {
                // The token is only checked when Service starts and before each read.
                var t = new Task( Service, tokenSource.Token, TaskCreationOptions.LongRunning );
                t.Start();
                tasks.Add( t );
            }
        }


        /// <summary>
        /// Tasks are dropped from the list without waiting for them to finish.
        /// </summary>
        public void Shutdown()
        {
            tokenSource.Cancel();
            tasks.Clear();
            ShutdownServer();
        }


        public bool GetCommand( out string command )
        {
            command = "";

            Monitor.Enter( commands );

            var hasData = false;
            // Returns the front command only while it awaits an answer. Once answered, this
            // returns false until the service task removes the command.
            if( commands.Count > 0 && commands[0].Holdoff )
            {
                command = commands[0].Cmd;
                hasData = true;
            }

           Monitor.Exit( commands );

            return hasData;
        }


        public void SendResponse( string response )
        {
            // An empty response is replaced with "*", so the client never receives an empty line.
            if( response == "" )
                response = "*";

            Monitor.Enter( commands );

            // Answers the oldest recorded command, which is the one at the front.
            if( commands.Count > 0 )
                commands[0].Respond( response);

            Monitor.Exit( commands );
        }

        public void Clear()
        {
            Monitor.Enter( commands );

            if( commands.Count > 0 )
                commands[0].Clear();

            Monitor.Exit( commands );
        }


        void ShutdownServer()
        {
            listener.Stop();
        }


        /// <summary>
        /// Appends the command to the end of the list and returns its id so ReceiveResponse can
        /// match it.
        /// </summary>
        Guid RecordCommand( string command )
        {
            Monitor.Enter( commands );

            var com = new Command( command );
            var id = com.CommandId;
            commands.Add( com );

            Monitor.Exit( commands );
            Thread.Sleep( 10 );

            return id;
        }


        /// <summary>
        /// Polls every 10 ms until the front command has this id and is no longer held off, then
        /// removes it and returns its response. The loop has no timeout.
        /// </summary>
        void ReceiveResponse( ref string response, Guid responseId )
        {
            var inHoldoff = true;
            while( inHoldoff )
            {
                Monitor.Enter( commands );

                if( commands.Count > 0 && commands[0].CommandId == responseId && !commands[0].Holdoff )
                {
                    response = commands[0].Response;
                    commands.RemoveAt( 0 );
                    inHoldoff = false;
                }

                Monitor.Exit( commands );
                Thread.Sleep( 10 );
            }
        }


        void Service()
        {
            ct.ThrowIfCancellationRequested();

            while( true )
            {
                var client = listener.AcceptConnection();
                Console.WriteLine( "Connected: {0}", client.RemoteEndPointStr );

                try
                {
                    while (true)
                    {
                        if( ct.IsCancellationRequested )
                        {
                            break;
                        }

                        if( showPrompt )
                        {
                            client.Write( ">" );
                        }

                        var line = client.ReadLine();
                        // A null read records no command and falls through to the connection
                        // check.
                        if( line != null )
                        {
                            var commandId = RecordCommand( line );

                            var response = "";
                            ReceiveResponse( ref response, commandId );

                            client.WriteLine( response );
                        }

                        if( !client.Connected )
                            break;
                    }

                    client.Close();
                }
                catch( Exception e )
                {
                    Console.WriteLine( e.Message );
                }

                // The disconnect is logged and the socket closed both after a normal end and after
                // an exception.
                Console.WriteLine( "Disconnected: {0}", client.RemoteEndPointStr );
                client.CloseSocket();
            }
        }
    }
}
