/*
 * Collects timestamped log lines in a thread-safe queue and flushes them to a text file on demand,
 * rotating the file once it grows past a size limit. LogData only queues a line prefixed with the
 * provider's time string. Write drains the queue through a stream from the injected factory and
 * disposes it, then renames the file with a time suffix when it exceeds the limit, so the next
 * flush starts a fresh file. Errors during a flush go to the console instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using Autofac;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;
using Autofac.Features.Metadata;
using Autofac.Features.OwnedInstances;


namespace BRIRIREX.Logger
{
    class InfoLogger : IInfoLogger
    {
        /// <summary>
        /// Size threshold in bytes; the check is strict, so a file of exactly this size is not
        /// rotated.
        /// </summary>
        private const long MAX_FILE_SIZE = 5000000;

        /// <summary>
        /// Defaults to a ConcurrentQueue, so lines are written in logging order while several
        /// threads add at once.
        /// </summary>
        private readonly BlockingCollection<string> logOut;
        private readonly string outfilePath;
        private readonly Func<string, bool, Owned<IOutStream>> outstreamFactory;
        private readonly ITimestampProvider timeProvider;

        /// <summary>
        /// Constructs the Information Logger
        /// </summary>
        /// <param name="aTimeProvider">Interface for obtaining system timestamp</param>
        public InfoLogger(string outfilePath, ITimestampProvider aTimeProvider, Func<string,bool,Owned<IOutStream>> outstreamFactory)
        {
            logOut = new BlockingCollection<string>();
            timeProvider = aTimeProvider;
            this.outstreamFactory = outstreamFactory;
            this.outfilePath = outfilePath;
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
                    // The flag is false, which OutfileStream treats as append, so earlier flushes
                    // stay in the file.
                    Owned<IOutStream> outstream = outstreamFactory(outfilePath, false);
                    string line = "";
                    while (logOut.TryTake(out line))
                    {
                        if (outstream != null)
                            outstream.Value.WriteLine(line);
                    }
                    if (outstream != null)
                        outstream.Dispose();
                }
                if (System.IO.File.Exists(outfilePath))
                {
                    System.IO.FileInfo finfo = new System.IO.FileInfo(outfilePath);
                    if (finfo.Length > MAX_FILE_SIZE)
                    {
                        // The renamed file keeps the directory and extension, with an underscore
                        // and the local time to the millisecond (17 digits) inserted after the
                        // base name.
                        string newFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(outfilePath), System.IO.Path.GetFileNameWithoutExtension(outfilePath) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff")+System.IO.Path.GetExtension(outfilePath));
                        System.IO.File.Move(outfilePath, newFilePath);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Write to error log failed with error: " + e.Message);
            }
        }
    }
}
