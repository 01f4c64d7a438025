/*
 * Collects timestamped error messages in a thread-safe queue and flushes them on demand to the
 * console and to an output stream. LogData only enqueues. Write gets a new stream from the
 * provider for each flush and drains every queued line into it, so nothing reaches the stream
 * until Write is called.
 */
using System;
using System.Collections.Concurrent;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;

namespace BRIRIREX.Logger
{
    class ErrorLogger : IErrorLogger
    {
        private readonly BlockingCollection<string> logOut;
        private readonly ITimestampProvider timeProvider;
        private readonly IOutstreamProvider outstreamProvider;

        public ErrorLogger(ITimestampProvider aTimeProvider, IOutstreamProvider osProvider)
        {
            logOut = new BlockingCollection<string>();
            timeProvider = aTimeProvider;
            outstreamProvider = osProvider;
        }

        public void LogData(string data)
        {
            logOut.Add(timeProvider.GetTimeStr() + " - " + data);
        }

        public void Write()
        {
            try
            {
                // Skips creating a stream when nothing is queued.
                if (logOut.Count > 0)
                {
                    using (IOutStream outstream = outstreamProvider.ProvideStream())
                    {
                        string outData = "";
                        while (logOut.TryTake(out outData))
                        {
                            Console.WriteLine(outData);
                            outstream.WriteLine(outData);
                        }

                    }
                }
            }
            catch (Exception E)
            {
                // Lines already taken from the queue before the failure are not put back, and the
                // exception does not reach the caller.
                Console.WriteLine("Write to error log failed with error: " + E.Message);
            }
        }
    }
}
