/*
 * Buffers timestamped log lines in a thread-safe queue and writes them out only when Write is
 * called. Output goes to the console when enabled and to a stream from the provider. LogData is
 * cheap and can be called from any thread. Write drains everything queued so far into one freshly
 * provided stream.
 */
using System;
using System.Collections.Concurrent;

using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;

namespace BRIRIREX.Logger
{
    class InfoLogger:IInfoLogger
    {
        private bool consoleOut;
        /// <summary>
        /// A BlockingCollection lets LogData add entries while another thread drains them in Write.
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
                    using (IOutStream os = outstreamProvider.ProvideStream())
                    {
                        string s = "";
                        // TryTake stops as soon as the queue is empty, so lines added during the
                        // loop are written in the same call.
                        while (logOut.TryTake(out s))
                        {
                            if (consoleOut)
                            {
                                Console.WriteLine(s);
                            }
                            if (os != null)
                            {
                                os.WriteLine(s);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only printed, and lines already taken from the queue are not put
                // back.
                Console.WriteLine("Write to error log failed with error: " + e.Message);
            }
        }

    }
}
