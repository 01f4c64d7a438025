/*
 * Wraps a System.Diagnostics.Process behind IProcessWrapper so callers can configure it through
 * StartInfo, start it, and poll whether it has exited. The exit check reports false instead of
 * throwing when the process cannot be queried, and Start is virtual so a subclass can replace how
 * the process is launched.
 */
using System.Diagnostics;

namespace DilatometerOptionController.Toolchains
{
    class ProcessWrapper : IProcessWrapper
    {
        protected readonly Process process = new Process();

        public ProcessStartInfo StartInfo
        {
            get { return process.StartInfo; }
        }

        public bool HasExited
        {
            get
            {
                // Process.HasExited throws when no process has been started, so any exception is
                // treated as not exited and reported as false.
                bool exited = false;
                try
                {
                    if (process != null)
                        exited = process.HasExited;
                }
                catch (System.Exception) { } //Ignore exceptions
                return exited;
            }
        }

        public virtual bool Start()
        {
            return process.Start();
        }
    }
}
