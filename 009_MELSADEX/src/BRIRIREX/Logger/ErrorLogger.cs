/*
 * Collects error messages in a thread-safe queue, each prefixed with the current CAN bus time, and
 * later flushes them to the console and to a stream from the outstream provider. LogData only
 * enqueues; Write drains the queue until it is empty.
 */
using System;
using System.Collections.Concurrent;
using BRIRIREX.CANBus.Interfaces;
using BRIRIREX.Stream.Interfaces;
using BRIRIREX.Logger.Interfaces;

namespace BRIRIREX.Logger
{
    /// <summary>
    /// Error logger.
    /// </summary>
    internal class ErrorLogger : IErrorLogger
    {
        public ErrorLogger(ICANBus aCanBus, IOutstreamProvider osProvider) 
        {
            logOut = new BlockingCollection<string>();
            canBus = aCanBus;
            outstreamProvider = osProvider;
        }
        /// <summary>
        /// Log data to the error stream.
        /// </summary>
        /// <param name="data">Data to log.</param>
        public void LogData(string data)
        {
            // A message "overflow" logged at bus time 12.5 is stored as "12.5 overflow".
            double varTime = canBus.GetTime();
            logOut.Add(varTime.ToString() + " " + data);
        }
        /// <summary>
        /// Write the logged data to the error stream.
        /// </summary>
        public void Write()
        {
            try
            {
                if (logOut.Count > 0)
                {
                    // No stream is opened when nothing is queued; otherwise one is opened for each
                    // flush and disposed afterwards.
                    using (var outStream = outstreamProvider.ProvideStream())
                    {
                        String str = "";
                        while (logOut.TryTake(out str))
                        {
                            Console.WriteLine(str);
                            outStream.WriteLine(str);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is reported on the console and swallowed, and lines already taken
                // from the queue are not put back.
                Console.WriteLine("Write to error log failed with error: " + ex.Message);
            }
        }

        private readonly BlockingCollection<String>       logOut;
        private readonly ICANBus    canBus;
        private readonly IOutstreamProvider                 outstreamProvider;
    }
}
