/*
 * Bridges one TCP client and a polling caller through a shared, locked command queue. A background
 * task accepts one connection at a time, reads each line as a command, queues it, then polls every
 * 10 ms until the caller has answered that exact command before writing the response back. The
 * caller uses GetCommand to peek at the oldest unanswered command and SendResponse to answer it;
 * the service task then removes it. Queue access goes through Monitor on the list itself.
 */
using System;
using SocketComm.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using BRIRIREX.Logger;

namespace SocketComm
{
    
    public class Listener : IListener
    {
        /// <summary>
        /// Number of service tasks started; each serves one connection at a time.
        /// </summary>
        private static int MAX_CLIENTS = 1;
        private readonly INetworkListener listener;

        private class Command
        {
            /// <summary>
            /// True until Respond is called; GetCommand hands out only commands still held off.
            /// </summary>
            bool holdoff;
            string theCmd;
            string theResponse;
            readonly Guid theCommandId;

            public Command(string cmd)
            {
                theCmd = cmd;
                holdoff = true;
                theCommandId = System.Guid.NewGuid();
            }

            public void Respond(string res)
            {
                // Clearing the holdoff is the signal ReceiveResponse waits for before taking the
                // response.
                theCmd = "";
                theResponse = res;
                holdoff = false;
            }

            public string Cmd
            {
                get { return theCmd; }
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

        private readonly List<Command> commands;

        private List<Task> tasks;
        private readonly CancellationTokenSource tokenSource;
        private CancellationToken ct;

        public Listener(INetworkListener nwListener)
        {
            commands = new List<Command>();

            listener = nwListener;
            listener.Start();

            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            tasks = new List<Task>();

            for (int i = 0; i < MAX_CLIENTS; ++i)
            {
                // LongRunning asks for a dedicated thread, since Service blocks on accepts and
                // reads indefinitely.
                Task task = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
                task.Start();
                tasks.Add(task);
            }
        }

        /// <summary>
        /// Cancellation is only observed between received lines; stopping the listener is what ends
        /// a blocked accept.
        /// </summary>
        public void Shutdown()
        {
            tokenSource.Cancel();
            tasks.Clear();
            ShutdownServer();
        }

        /// <summary>
        /// Peeks without removing, so the same command is returned on every call until SendResponse
        /// answers it.
        /// </summary>
        public bool GetCommand(out string command)
        {
            command = "";
            Monitor.Enter(commands);
            bool retval = false;
            if (commands.Count > 0 )
            {
                if (commands[0].Holdoff) 
                {
                    command = commands[0].Cmd;
                    retval = true;
                }
            }
            Monitor.Exit(commands);
            return retval;
        }

        /// <summary>
        /// Answers the oldest queued command whether or not it was handed out; with an empty queue
        /// the response is dropped.
        /// </summary>
        public void SendResponse(string response)
        {
            Monitor.Enter(commands);
            if (commands.Count > 0 )
            {
                commands[0].Respond(response);
            }
            Monitor.Exit(commands);
        }

        private void ShutdownServer()
        {
            listener.Stop();
        }

        private Guid RecordCommand(string command)
        {
            Monitor.Enter(commands);
            Command cmnd = new Command(command);
            var commandId = cmnd.CommandId;
            commands.Add(cmnd);
            Monitor.Exit(commands);
            // The sleep runs after the lock is released, giving the caller a chance to pick up the
            // command.
            System.Threading.Thread.Sleep(10);
            return commandId;
        }

        private void ReceiveResponse(ref string response, Guid responseId)
        {
            bool keepTrying = true;
            while (keepTrying)
            {
                Monitor.Enter(commands);
                // Only the head is checked, and only for this id, so a service task waits for its
                // own command to reach the front and be answered.
                if (commands.Count > 0 && commands[0].CommandId == responseId && !commands[0].Holdoff)
                {
                    response = commands[0].Response;
                    commands.RemoveAt(0);
                    keepTrying = false;
                }
                Monitor.Exit(commands);
                System.Threading.Thread.Sleep(10);
            }
        }

        private void Service()
        {
            ct.ThrowIfCancellationRequested();
            while(true)
            {
                ISocketStream stream = listener.AcceptConnection();
                Console.WriteLine("Connected: {0}", stream.RemoteEndPointStr);
                try
                {
                    while (true)
                    {
                        if (ct.IsCancellationRequested) break;
                        string command = stream.ReadLine();
                        // ReadLine gives null when the client closes its side, ending this
                        // connection.
                        if (command == null) break;
                        Guid commandId = RecordCommand(command);
                        string response = "";
                        // Blocks this connection until the caller answers, with no timeout.
                        ReceiveResponse(ref response, commandId);
                        stream.WriteLine(response);
                    }
                    stream.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                Console.WriteLine("Disconnected: {0}", stream.RemoteEndPointStr);
                // The socket is closed on both normal and failed exits, and the task then waits
                // for the next client.
                stream.CloseSocket();
            }
        }
    }
}
