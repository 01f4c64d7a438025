/*
 * Queues timestamped text lines and later flushes them to standard error, standard output and a
 * provided stream. LogData stamps each line with the CAN bus time and adds it to a thread-safe
 * collection. Write drains the whole queue through one stream, so nothing appears until Write is
 * called. An exception while flushing is printed to the console and swallowed; lines not yet taken
 * stay queued.
 */
using System;
using System.Collections.Concurrent;
using BRIRIREX.CANBus.Interfaces;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;

namespace BRIRIREX.Logger
{
    using Console = System.Console;
    class InfoLogger : IInfoLogger
    {
        public InfoLogger(ICANBus aCanBus, IOutstreamProvider osProvider, bool outputToConsole = true, bool outputToStdErr = true)
        {
            canBus = aCanBus;
            outstreamProvider = osProvider;
            consoleOut = outputToConsole;
            stdErrOut = outputToStdErr;
        }

        public void LogData(string data)
        {
            // The timestamp comes from the bus clock at the moment of logging, not at the moment
            // of writing.
            var ts = canBus.GetTime();
            logOut.Add(ts.ToString() + " " + data);
        }


        public void Write()
        {
            try
            {
                // This check avoids opening a stream when nothing is queued.
                if (logOut.Count > 0 )
                {
                    using (var os = outstreamProvider.ProvideStream())
                    {
                        var line = "";
                        while (logOut.TryTake(out line))
                        {
                            if (stdErrOut ) Console.Error.WriteLine(line);
                            if (consoleOut ) Console.WriteLine(line);
                            // A null stream still lets the console outputs receive every line.
                            if (os != null)
                            {
                                os.WriteLine(line);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Write to error log failed with error: " + e.Message);

            }
        }

        private bool consoleOut, stdErrOut;
        private readonly BlockingCollection<string> logOut = new BlockingCollection<string>();
        private readonly ICANBus canBus;
        private readonly IOutstreamProvider outstreamProvider;
    }
}
