/*
 * Queues timestamped log lines and writes them out in batches. LogData only adds to a thread-safe
 * queue, so nothing reaches the console or a file until Write runs. Each Write call opens a new
 * stream from the provider, empties the queue into it and disposes the stream.
 */
using System;
using System.Collections.Concurrent;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;

namespace BRIRIREX.Logger
{
    class InfoLogger : IInfoLogger
    {
        private readonly IOutstreamProvider outstreamProvider;
        private bool consoleOut; 
        private readonly BlockingCollection<string> logOut;
        private readonly ITimestampProvider timeProvider; 

        public InfoLogger( ITimestampProvider aTimeProvider, IOutstreamProvider osProvider, bool outputToConsole = true )
        {
            logOut = new BlockingCollection<string>();
            timeProvider = aTimeProvider;
            outstreamProvider = osProvider;
            consoleOut = outputToConsole;
        }

        public void LogData( string data )
        {
            // The timestamp is taken when the line is queued, not when Write later outputs it.
            logOut.Add( timeProvider.GetTimeStr() + " - " + data );
        }

        public void Write()
        {
            try
            {
                // An empty queue skips asking the provider for a stream.
                if (logOut.Count > 0)
                {
                    using ( var os = outstreamProvider.ProvideStream() )
                    {
                        var next = "";

                        while( logOut.TryTake( out next ) )
                        {
                            if( consoleOut )
                            {
                                Console.WriteLine( next );
                            }

                            // If the provider returns no stream, console output still goes ahead.
                            if( os != null )
                            {
                                os.WriteLine( next );
                            }
                        }
                    }
                }
            }
            catch( Exception ioe )
            {
                // Lines already taken from the queue before the failure are not put back.
                Console.WriteLine( "Write to error log failed with error: " + ioe.Message );
            }
        }
    }
}
