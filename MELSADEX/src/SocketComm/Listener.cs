/*
 * Serves line-based text commands over TCP and passes each one to the caller's thread through a
 * shared queue. A service task reads a line, queues it as a Command and polls until that command
 * has been answered, then writes the answer back. The owning thread peeks at the oldest command
 * with GetCommand and releases it with SendResponse or Clear. Every access to the queue is made
 * under a Monitor lock on the list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SocketComm.Interfaces;

namespace SocketComm
{
    public class Listener : IListener
    {
        /// <summary>
        /// One queued client line. Holdoff is true until the owning thread answers or clears it.
        /// </summary>
        private class Command
        {
            private Boolean holdoff;
            private String theCmd;
            private String theResponse;
            private readonly Guid theCommandId;

            public Command(String cmd)
            {
                theCmd = cmd;
                holdoff = true;
                theCommandId = Guid.NewGuid();
            }

            public void Respond(String res)
            {
                theCmd = "";
                theResponse = res;
                holdoff = false;
            }

            /// <summary>
            /// Releases the waiting service thread without an answer. Response stays null, so the
            /// client receives an empty line.
            /// </summary>
            public void Clear()
            {
                holdoff = false;
            }

            public String Cmd { get { return theCmd; } }
            public String Response { get { return theResponse; } }
            public Boolean Holdoff { get { return holdoff; } }
            public Guid CommandId { get { return theCommandId; } }
        }

        private bool showPrompt;
        /// <summary>
        /// One service task, so only one client connection is served at a time.
        /// </summary>
        private static int MAX_CLIENTS = 1;


        private readonly INetworkListener listener;
        private readonly List<Command> commands;
        private List<Task> tasks;
        private readonly CancellationTokenSource tokenSource;
        private CancellationToken ct;

        public Listener(INetworkListener nwListener, bool _showPrompt)
        {
            showPrompt = _showPrompt;
            commands = new List<Command>();
            listener = nwListener;
            listener.Start();

            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;

            tasks = new List<Task>();

            for (var i = 0; i < MAX_CLIENTS; i++)
            {
                // LongRunning asks for a dedicated thread, since Service blocks in accept and read
                // calls.
                Task t = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
                t.Start();

                tasks.Add(t);
            }
        }

        public void Shutdown()
        {
            tokenSource.Cancel();
            tasks.Clear();
            ShutdownServer();
        }

        /// <summary>
        /// Peeks at the oldest command without removing it, so repeated calls return the same text
        /// until it is released. Returns false when the queue is empty or the head is released but
        /// not yet collected.
        /// </summary>
        public Boolean GetCommand(out String command)
        {
            command = "";

            Monitor.Enter(commands);

            Boolean result = false;

            if (commands.Count > 0 && commands[0].Holdoff)
            {
                command = commands[0].Cmd;
                result = true;
            }

            Monitor.Exit(commands);

            return result;
        }

        public void SendResponse(String response)
        {
            if (response == "")
            {
                // An empty answer becomes "*", so the client always receives a non-empty line.
                response = "*";
            }

            Monitor.Enter(commands);

            if (commands.Count > 0)
            {
                // Answers the head of the queue, which is the command GetCommand returned.
                commands[0].Respond(response);
            }

            Monitor.Exit(commands);
        }

        public void Clear()
        {
            Monitor.Enter(commands);

            if (commands.Count > 0)
            {
                commands[0].Clear();
            }

            Monitor.Exit(commands);
        }

        private void ShutdownServer()
        {
            listener.Stop();
        }

        private Guid RecordCommand(String command)
        {
            Monitor.Enter(commands);

            Command cmd = new Command(command);
            Guid result = cmd.CommandId;
            commands.Add(cmd);

            Monitor.Exit(commands);

            // Waits 10 ms after queuing, before response polling begins.
            Thread.Sleep(10);

            return result;
        }

        /// <summary>
        /// Polls every 10 ms until the head of the queue is this command and has been released,
        /// then removes it. With one service task, the head is always this task's own command.
        /// </summary>
        private void ReceiveResponse(ref String response, Guid responseId)
        {
            Boolean waiting = true;

            while (waiting)
            {
                Monitor.Enter(commands);

                if (commands.Count > 0 && commands[0].CommandId == responseId && commands[0].Holdoff == false)
                {
                    response = commands[0].Response;
                    commands.RemoveAt(0);

                    waiting = false;
                }

                Monitor.Exit(commands);

                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Accepts a connection and then serves it line by line until the peer disconnects or
        /// cancellation is seen between lines. A ReadLine returning null at end of stream queues
        /// nothing. An exception ends only the current session, after which the socket is closed
        /// and the next connection is accepted.
        /// </summary>
        private void Service()
        {
            ct.ThrowIfCancellationRequested();

            while (true)
            {
                ISocketStream stream = listener.AcceptConnection();
                Console.WriteLine("Connected: {0}", stream.RemoteEndPointStr);

                try
                {
                    Boolean running;
                    do
                    {
                        if (ct.IsCancellationRequested)
                        {
                            break;
                        }
                        if(showPrompt)
                        stream.Write(">");
                        String query = stream.ReadLine();
                        if (query != null)
                        {
                            Guid commandId = RecordCommand(query);

                            String response = "";
                            ReceiveResponse(ref response, commandId);

                            stream.WriteLine(response);
                        }
                        running = stream.Connected;
                    } while (running);

                    stream.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                Console.WriteLine("Disconnected: {0}", stream.RemoteEndPointStr);

                stream.CloseSocket();
            }
        }

    }

}
