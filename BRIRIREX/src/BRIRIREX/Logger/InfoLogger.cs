/*
 * Queues timestamped information messages and drains them on each Write to the console, standard
 * error and a newly provided output stream, as the constructor flags choose. LogData can be called
 * from several threads because the queue is a BlockingCollection. Write creates the stream only
 * when something is queued, and it reports its own failures on the console instead of throwing.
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
        private bool stdErrOut;
        private readonly BlockingCollection<string> logOut;
        private readonly ITimestampProvider timeProvider;
        private readonly IOutstreamProvider outstreamProvider;

        /// <summary>
        /// By default each line goes to standard output only; with both flags on, each line is
        /// printed twice.
        /// </summary>
        public InfoLogger(ITimestampProvider aTimeProvider, IOutstreamProvider osProvider, bool outputToConsole = true, bool outputToStdErr = false)
        {
            stdErrOut = outputToStdErr;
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
                    using (IOutStream outstream = outstreamProvider.ProvideStream())
                    {
                        string outData = "";
                        // TryTake stops once the queue is empty, so lines added during the drain
                        // go out in the same pass if they arrive before that point.
                        while (logOut.TryTake(out outData))
                        {
                            if (consoleOut)
                                Console.WriteLine(outData);
                            if (stdErrOut)
                                Console.Error.WriteLine(outData);
                            // With a null stream, lines are still removed from the queue, and they
                            // appear only on the console (consoleOut) and stderr (stdErrOut), or nowhere
                            // if both are false.
                            if (outstream != null)
                                outstream.WriteLine(outData);
                        }

                    }
                }
            }
            catch (Exception E)
            {
                Console.WriteLine("Write to error log failed with error: " + E.Message);
            }
        }
    }
}
