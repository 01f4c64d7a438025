/*
 * Forwards log entries to an injected info logger and prefixes each entry with the calling
 * member's name. A background task calls the logger's Write about once a second until the instance
 * is disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BRIRIREX.Logger;
using BRIRIREX.Logger.Interfaces;


namespace DilatometerOptionController
{
    internal class DOCErrorLogger : IDOCErrorLogger, IDisposable
    {
        private readonly IInfoLogger logger;
        private readonly Task task;
        private readonly CancellationTokenSource tokenSource;
        private CancellationToken ct;

        public DOCErrorLogger(IInfoLogger _logger)
        {
            logger = _logger;
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            task = new Task(Service, tokenSource.Token, TaskCreationOptions.LongRunning);
            task.Start();
        }

        /// <summary>
        /// Cancelling stops the background loop and also signals the token's wait handle, so a
        /// pending one-second wait returns at once. As an explicit interface member, this can only
        /// be called through IDisposable.
        /// </summary>
        void IDisposable.Dispose()
        {
            tokenSource.Cancel();
        }

        /// <summary>
        /// CallerMemberName fills name with the calling method or property; a call from Generate,
        /// for example, logs "Generate " followed by the text. Null input is ignored.
        /// </summary>
        public void LogError(DOCError error, [CallerMemberName] string name = null)
        {
            if (error != null)
                logger.LogData(name + " " + error.ToString());
        }
        public void LogErrors(IEnumerable<DOCError> errors, [CallerMemberName] string name = null)
        {
            if (errors != null)
            {
                foreach (var error in errors)
                {
                    logger.LogData(name + " " + error);
                }
            }
        }
        public void Log(string logItem, [CallerMemberName] string name = null)
        {
            if (logItem != null)
                logger.LogData(name + " " + logItem);
        }

        protected void Service()
        {
            ct.ThrowIfCancellationRequested();
            var waitHandle = ct.WaitHandle;

            try
            {
                while (true)
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }
                    logger.Write();
                    // Waiting on the token's handle instead of sleeping lets cancellation end the
                    // wait early.
                    waitHandle.WaitOne(1000); // One second
                }
            }
            catch (Exception e)
            {
                logger.LogData("Baseline table generation failed with error: " + e.Message);
            }

        }

    }
}
