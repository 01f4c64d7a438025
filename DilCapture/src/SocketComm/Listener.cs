/*
 * Accepts TCP clients and passes each line they send to a polling consumer, then writes back the
 * consumer's reply. A shared list of Command entries is the meeting point between the two sides. A
 * service task per client slot (one, since MAX_CLIENTS is 1) accepts a connection, records each
 * received line and waits until the entry at the head of the list is released. The consumer sees
 * only the head through GetCommand and releases it with SendResponse or Clear, so commands are
 * served in arrival order. All access to the list is guarded by Monitor on the list itself.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SocketComm.Interfaces;

namespace SocketComm
{
    public class Listener : IListener
    {
        public Listener(INetworkListener nwListener, bool _showPrompt)
        {
            showPrompt = _showPrompt;
            commands = new List<Command>();
            listener = nwListener;
            // The network listener is started before the service tasks, so their AcceptConnection
            // calls have something to accept from.
            listener.Start();
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            tasks = new List<Task>();

            for (int i = 0; i < MAX_CLIENTS; i++)
            {
                // LongRunning suits these tasks because each one blocks on accept and read for its
                // whole life.
                var serviceTask = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
                serviceTask.Start();
                tasks.Add(serviceTask);
            }
        }

        public void Shutdown()
        {
            // A service task sees the cancellation only at the top of its read loop or before it
            // starts. Stopping the network listener follows.
            tokenSource.Cancel();
            tasks.Clear();
            ShutdownServer();
        }

        /// <summary>
        /// Text is returned only while the head entry is still held. The entry is not removed, so
        /// repeated calls return the same text until it is released.
        /// </summary>
        public bool GetCommand(out string command)
        {
            command = "";
            Monitor.Enter(commands);
            bool result = false;
            if (commands.Count > 0)
            {
                if (commands[0].Holdoff)
                {
                    command = commands[0].Cmd;
                    result = true;
                }

            }
            Monitor.Exit(commands);
            return result;

        }

        public void SendResponse(string response)
        {
            // An empty reply becomes "*", so the client always receives a non-empty line; for
            // example, SendResponse("") sends "*".
            if (response == "") response = "*";
            Monitor.Enter(commands);
            if (commands.Count > 0)
            {
                commands[0].Respond(response);
            }
            Monitor.Exit(commands);
        }

        /// <summary>
        /// Clear releases the entry without setting a response, so the client receives an empty
        /// line.
        /// </summary>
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

        private Guid RecordCommand(string command)
        {
            Monitor.Enter(commands);
            var theCommand = new Command(command);
            Guid result = theCommand.CommandId;
            commands.Add(theCommand);
            Monitor.Exit(commands);
            // The 10 ms pause comes after the lock is released and before the reply wait loop
            // begins.
            Thread.Sleep(10);
            return result;
        }

        /// <summary>
        /// The loop polls every 10 ms until the head entry carries this id and is no longer held,
        /// then removes it. It has no other exit, so the service task stays here until the consumer
        /// releases the entry.
        /// </summary>
        private void ReceiveResponse(ref string response, Guid responseId)
        {
            bool waiting = true;

            while (waiting)
            {
                Monitor.Enter(commands);
                if (commands.Count > 0)
                {
                    if ((commands[0].CommandId == responseId) && !commands[0].Holdoff)
                    {
                        response = commands[0].Response;
                        commands.RemoveAt(0);
                        waiting = false;
                    }
                }
                Monitor.Exit(commands);
                Thread.Sleep(10);
            }
        }

        private void Service()
        {
            // This throws if cancellation was requested before the task body began.
            ct.ThrowIfCancellationRequested();

            bool repeat = true;

            while (repeat)
            {
                // This call blocks until a client connects. It sits outside the try, so only
                // errors while talking to the client are caught and printed.
                var theSocketHandle = listener.AcceptConnection();

                try
                {
                    do
                    {

                        if (ct.IsCancellationRequested) break;

                        // The prompt is written without a newline before each read.
                        if (showPrompt)
                            theSocketHandle.Write(">");

                        var command = theSocketHandle.ReadLine();

                        // ReadLine returns null at the end of the stream, when the client has
                        // closed its side. No command is recorded then, and the loop goes on to
                        // test Connected.
                        if (command != null)
                        {
                            var id = RecordCommand(command);

                            string theResponse = "";
                            ReceiveResponse(ref theResponse, id);
                            theSocketHandle.WriteLine(theResponse);
                        }
                    } while (theSocketHandle.Connected);

                    // A graceful shutdown runs here only when the loop ends normally. CloseSocket
                    // after the catch releases the socket in both cases, and then the task waits
                    // for the next client.
                    theSocketHandle.Close();

                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                theSocketHandle.CloseSocket();

            }

        }

        /// <summary>
        /// Each entry starts held and gets a fresh Guid, so its service task can recognise its own
        /// entry at the head of the list.
        /// </summary>
        private class Command
        {
            public Command(string cmd)
            {
                theCmd = cmd;
                holdoff = true;
                theCommandId = Guid.NewGuid();
            }
            public void Respond(string res)
            {
                // Blanking the text means GetCommand no longer returns it, and holdoff going false
                // lets ReceiveResponse collect the reply.
                theCmd = "";
                theResponse = res;
                holdoff = false;
            }

            public void Clear()
            {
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

            private string theCmd, theResponse;
            private Guid theCommandId;
            private bool holdoff;
        }

        private bool showPrompt;
        private readonly INetworkListener listener;
        static private int MAX_CLIENTS = 1;
        private readonly CancellationTokenSource tokenSource;
        private CancellationToken ct;
        private List<Task> tasks;

        private readonly List<Command> commands;
    }

    public class NetworkListener : INetworkListener
    {
        /// <summary>
        /// Binds a TcpListener to the given address and port; it does not start listening until
        /// Start is called.
        /// </summary>
        public NetworkListener(IPAddress localaddr, int port)
        {
            mListener = new TcpListener(localaddr, port);
        }
        /// <summary>
        /// Binds to a fixed local address on the given port.
        /// </summary>
        public NetworkListener(int port)
        {
            byte[] addrBytes = { 127, 0, 0, 1 };
            var localAddr = new IPAddress(addrBytes);
            mListener = new TcpListener(localAddr, port);
        }

        public void Start()
        {
            mListener.Start();
        }

        public void Stop()
        {
            mListener.Stop();
        }

        public ISocketStream AcceptConnection()
        {
            // AcceptSocket blocks until a client connects.
            var theSocket = mListener.AcceptSocket();
            return new SocketStream(theSocket);
        }


        private readonly TcpListener mListener;
    }

    public class SocketStream : ISocketStream
    {
        public SocketStream(Socket sock)
        {
            mSocket = sock;
            ns = new NetworkStream(mSocket);
            sr = new System.IO.StreamReader(ns);
            sw = new System.IO.StreamWriter(ns);
            // AutoFlush makes each prompt and reply go out immediately instead of waiting in the
            // writer's buffer.
            sw.AutoFlush = true;
        }

        public String ReadLine()
        {
            return sr.ReadLine();
        }

        public void WriteLine(String aString)
        {
            sw.WriteLine(aString);
        }

        public void Write(String aString)
        {
            sw.Write(aString);
        }

        public bool Connected
        {
            get
            {
                // Socket.Connected reports the state as of the last I/O, so a dropped client is
                // seen only after a read or write.
                try
                {
                    return mSocket.Connected;
                }
                catch (System.Net.Sockets.SocketException)
                { return false; }
            }
        }

        public void Close()
        {
            // Shutdown covers both directions before the writer, the reader and the network stream
            // are closed. The socket itself is released separately by CloseSocket.
            mSocket.Shutdown(SocketShutdown.Both);
            sw.Close();
            sr.Close();
            ns.Close();
        }

        public void CloseSocket()
        {

            mSocket.Close();
        }

        private readonly System.IO.StreamReader sr;
        private readonly System.IO.StreamWriter sw;
        private readonly NetworkStream ns;
        private readonly Socket mSocket;
    }
}
