using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Net;

namespace DilatometerOptionController
{
    public class SocketClient : ISocketClient, IDisposable
    {
        private TcpClient client;

        protected Task task;
        protected CancellationToken ct;
        protected CancellationTokenSource tokenSource;
        private readonly string HOSTNAME = "127.0.0.1";

        private IPAddress IP_ADDRESS = new IPAddress(new byte[] { 127, 0, 0, 1 });

        /// <summary>
        /// Guards sendStr and recStr, which are read and written both by the caller thread in
        /// WriteLine and by the worker thread in Service.
        /// </summary>
        private readonly object sync = new object();
        private string sendStr;
        private string recStr;

        public void Dispose()
        {
            Disconnect();
        }

        private int port;
        public int Port { get => port; set => port = value; }

        public void Connect()
        {
            // Each call creates a new token source and a new long-running task.
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            task = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
            task.Start();
        }

        public void Disconnect()
        {
            // This only requests a stop: the loop sees the request at the top of its next pass, so
            // an exchange already in progress finishes first.
            tokenSource.Cancel();
        }

        private void Service()
        {
            var res = "";
            try
            {
                try
                {
                    while (true)
                    {
                        if (ct.IsCancellationRequested)
                        {
                            break;
                        }

                        try
                        {
                            string str;
                            lock (sync)
                            {
                                // The command is taken and cleared in one locked step, so each
                                // posted command is sent once, even though the loop polls every 50
                                // ms.
                                str = sendStr; sendStr = "";
                            }

                            if (!String.IsNullOrEmpty(str))
                            {
                                res = WriteLineToSocket(str);

                                lock (sync)
                                {
                                    // If a newer command was posted while this one was on the
                                    // wire, this reply belongs to an older WriteLine call that has
                                    // already cleared recStr. Dropping the reply keeps it from
                                    // being returned for the new command.
                                    if (String.IsNullOrEmpty(sendStr))
                                    {
                                        recStr = res;
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                        }
                        // Exceptions from an exchange are swallowed, so a failed connect or a read
                        // timeout leaves recStr empty and the loop tries again on the next pass.
                        Thread.Sleep(50);
                    }
                }
                finally
                {
                    client.Close();
                }
            }
            catch (Exception ex)
            {
            }
        }

        private string WriteLineToSocket(string command)
        {
            string ret_val = "";

            // Every command uses its own short-lived connection: connect, write one line, read one
            // line, close.
            TcpClient socket = new TcpClient(HOSTNAME, Port);
            // A linger time of zero makes Close reset the connection at once instead of waiting
            // for unsent data to drain.
            LingerOption lingerOption = new LingerOption(true, 0);
            socket.LingerState = lingerOption;
            try
            {
                Stream s = socket.GetStream();
                // If no reply line arrives within 500 ms, ReadLine throws an IOException, which
                // the Service loop catches.
                s.ReadTimeout = 500;
                StreamReader reader = new StreamReader(s);
                StreamWriter writer = new StreamWriter(s);
                writer.AutoFlush = true;
                writer.WriteLine(command);
                ret_val = reader.ReadLine();
                s.Close();
            }
            finally
            {
                socket.Close();
            }
            return ret_val;
        }

        public string WriteLine(string command)
        {
            string res = "";
            lock (sync)
            {
                sendStr = command;
                // Clearing recStr here discards any late reply to an earlier command, so the
                // polling below only sees a reply stored after this post.
                recStr = "";
            }

            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            //Try for a maximum of 300 milliseconds
            while (sw.ElapsedMilliseconds < 300)
            {
                bool gotResponse;
                lock (sync)
                {
                    gotResponse = !String.IsNullOrEmpty(recStr);
                    if (gotResponse)
                    {
                        res = String.Copy(recStr);
                        recStr = "";
                        break;
                    }
                }
                Thread.Sleep(50);
            }

            // Returns an empty string when no reply was stored within the time limit.
            return res;
        }
    }
}
