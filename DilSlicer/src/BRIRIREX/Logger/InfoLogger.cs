/*
 * Queues timestamped log lines from any thread and later drains them in one pass to the console
 * and to an output stream. LogData only enqueues. Nothing reaches the console or a stream until
 * Write is called, and Write takes entries in the order they were added.
 */
using System;
using System.Collections.Concurrent;

using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;

namespace BRIRIREX.Logger
{
    class InfoLogger : IInfoLogger
    {
        private bool consoleOut;
        /// <summary>
        /// BlockingCollection is thread-safe, so LogData and Write may run on different threads.
        /// </summary>
        private readonly BlockingCollection<string> logOut;
        private readonly ITimestampProvider timeProvider;
        private readonly IOutstreamProvider outstreamProvider;

        public InfoLogger(ITimestampProvider aTimeProvider, IOutstreamProvider osProvider, bool outputToConsole = true)
        {
            logOut = new BlockingCollection<string>();
            timeProvider = aTimeProvider;
            outstreamProvider = osProvider;
            consoleOut = outputToConsole;
        }

        public void LogData(string data)
        {
            logOut.Add(timeProvider.GetTimeStr() + " - " + data);

        }

        public void Write()
        {
            try
            {
                if (logOut.Count > 0)
                {
                    // A stream is opened only when something is queued, and entries added while
                    // the loop below runs may also be drained in the same pass.
                    using (IOutStream os = outstreamProvider.ProvideStream())
                    {
                        string data = "";

                        while (logOut.TryTake(out data))
                        {
                            if (consoleOut)
                            {
                                System.Console.WriteLine(data);
                            }
                            if (os != null)
                            {
                                os.WriteLine(data);
                            }
                        }
                    }
                }

            }
            catch(Exception e)
            {
                System.Console.WriteLine("Write to error log failed with error: " + e.Message);
            }
        }
    }
}
