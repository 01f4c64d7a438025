/*
 * Queues log messages, each prefixed with the CAN bus clock value, in a BlockingCollection; Write
 * later drains them to the console and/or a stream from the provider. LogData only enqueues, so
 * the PDO callback can call it.
 */
using System;
using System.Collections.Concurrent;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;
using BRIRIREX.CANBus.Interfaces;

namespace BRIRIREX.Logger
{
    class InfoLogger : IInfoLogger
    {
        private bool consoleOut;
        private readonly BlockingCollection<string> logOut;
        private readonly ICANBus canBus;
        private readonly IOutstreamProvider outstreamProvider;

        public InfoLogger(ICANBus aCanBus, IOutstreamProvider osProvider, bool outputToConsole = true)
        {
            logOut = new BlockingCollection<string>();
            canBus = aCanBus;
            outstreamProvider = osProvider;
            consoleOut = outputToConsole;
        }

        public void LogData(string data)
        {
            // The timestamp comes from the CAN board clock, not the system clock, so lines share
            // the board's time base.
            Double timestamp = canBus.GetTime();
            logOut.Add(timestamp.ToString() + " " + data);
        }

        public void Write()
        {
            try
            {
                // A stream is requested only when something is queued.
                if (logOut.Count > 0)
                {
                    using (IOutStream os = outstreamProvider.ProvideStream())
                    {
                        string logMessage = "";
                        // Drains until the queue is empty, including messages added during the
                        // drain. Messages already taken before a failure are not requeued.
                        while (logOut.TryTake(out logMessage))
                        {
                            if (consoleOut)
                                Console.WriteLine(logMessage);
                            if (os != null)
                                os.WriteLine(logMessage);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Write failures go to the console and are not rethrown.
                Console.WriteLine("Write to error log failed with error: " + e.Message);
            }
        }
    }
}
