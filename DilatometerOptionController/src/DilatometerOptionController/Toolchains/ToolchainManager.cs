using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Threading;
using DilatometerOptionController.Toolchains;

namespace DilatometerOptionController.Toolchains
{
    class ToolchainStatus
    {
        public ToolchainStatus(string path, string _status)
        {
            viewPath = path;
            status = _status;
        }
        public string viewPath
        {
            get;
            private set;
        }

        public string status
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Keeps one toolchain per id. A background loop runs once a second and removes chains that
    /// have finished.
    /// </summary>
    class ToolchainManager : IToolchainManager, IDisposable
    {
        protected Task task;
        protected CancellationToken ct;
        protected CancellationTokenSource tokenSource;

        private int counter = 0;
        private readonly ConcurrentDictionary<string, IToolchain> toolchains = new ConcurrentDictionary<string, IToolchain>();
        private readonly object sync = new object();

        //! Instantiate with a defined base port and port range that toolchains will use.
        public ToolchainManager(int baseport = 32000, int portRange = 10)
        {
            BasePort = baseport;
            PortRange = portRange;

            //! Construct a cancellation token and the task to handle asynchronous toolchain processes
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;

            // LongRunning gives the endless polling loop its own thread rather than holding a pool
            // thread.
            task = new Task(() => Service(), tokenSource.Token, TaskCreationOptions.LongRunning);
            task.Start();
        }

        /// <summary>
        /// This only requests cancellation. The loop notices it on its next pass, within about a
        /// second.
        /// </summary>
        void IDisposable.Dispose()
        {
            // stop the task
            tokenSource.Cancel();
        }

        /// <summary>
        /// Service any needed background activities here.
        /// </summary>
        protected void Service()
        {
            ct.ThrowIfCancellationRequested();
            int retries = 0;

            try
            {
                while (true)
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    // A failure is counted and the loop carries on, so one bad toolchain does not
                    // stop the clearing.
                    try
                    {
                        // clean dead toolchains from dictionary
                        ClearIdleToolchains();
                    }
                    catch (Exception e)
                    {
                        retries++;
                    }

                    System.Threading.Thread.Sleep(1000);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Search for toolchains from widgets that have finished processing
        /// and are not currently streaming as they consume no resources.
        /// </summary>
        private void ClearIdleToolchains()
        {
            // Chains with no running process are removed. A running view chain that reports
            // processing complete is aborted first and then removed. A table chain stays until its
            // processes exit.
            var completeKeys = new List<KeyValuePair<string, IToolchain>>();
            foreach (var id in toolchains.Keys.ToList())
            {
                IToolchain chain;
                if (!toolchains.TryGetValue(id, out chain))
                {
                    continue;
                }
                if (!chain.IsRunning)
                {
                    completeKeys.Add(new KeyValuePair<string, IToolchain>(id, chain));
                }
                else if (chain.IsProcessingComplete && chain.Type==ToolchainType.View)
                {
                    // A TimeoutException here stops the pass before anything is removed. The
                    // background loop catches it, but RunToolchain and the list methods pass it on
                    // to their callers.
                    chain.Abort();
                    completeKeys.Add(new KeyValuePair<string, IToolchain>(id, chain));
                }
            }

            foreach (var key in completeKeys)
            {
                // Removes the entry only if it still holds the same chain.
                ((ICollection<KeyValuePair<string, IToolchain>>)toolchains).Remove(key);
            }
        }

        #region IToolchainManager interface
        /// <summary>
        /// Defined starting port for all toolchains to use in 
        /// building port range for widgets, usually the next 
        /// port+1 up from the previous widget in the toolchain.
        /// </summary>
        public int BasePort {get; private set;}

        /// <summary>
        /// Defined available port range for all toolchains to use. Each widget occupies
        /// a single port with this block so multiple widgets, which each consume a port,
        /// can be in a toolchain.
        /// </summary>
        public int PortRange {get; private set;}

        public void RunToolchain(IToolchain toolchain)
        {
            ClearIdleToolchains();

            // The new chain gets the first free block of PortRange ports in BasePort order. For
            // example, with 32000, 32010 and 32030 taken it gets 32020, and with none taken it
            // gets 32000.
            var widgets = new List<IToolchain>(toolchains.Values);
            widgets.Sort((t1, t2) => t1.BasePort.CompareTo(t2.BasePort));

            int port = BasePort;
            bool isOpen = false;
            foreach (var widget in widgets)
            {
                if (widget.BasePort != port)
                {
                    isOpen = true;
                    break;
                }
                port += PortRange; 
            }

            // A chain with the same id is aborted but is still counted in the search above, so the
            // new chain gets a different block.
            if(toolchains.ContainsKey(toolchain.toolchainId))
                toolchains[toolchain.toolchainId].Abort();

            toolchain.BasePort = port;
            toolchain.PortBlockSize = PortRange;
            toolchain.Start();

            // The chain is stored only after Start returns. If Start throws, the chain is not
            // tracked.
            toolchains[toolchain.toolchainId] = toolchain;
        }

        public void AbortToolchain(string toolchainId)
        {
            if (toolchains.ContainsKey(toolchainId))
            {
                toolchains[toolchainId].Abort();
            }
        }

        /// <summary>
        /// Only View chains are listed. Finished chains are cleared first so they do not show up.
        /// </summary>
        public List<ToolchainStatus> GetListOfRunningViews()
        {
            ClearIdleToolchains();
            var ids = new List<ToolchainStatus>();
            foreach (var kvp in toolchains)
            {
                if (kvp.Value.Type == ToolchainType.View)
                    ids.Add(new ToolchainStatus(kvp.Key, kvp.Value.Status()));
            }
            return ids;
        }

        //! Check for running table generating toolchains.
        public List<string> GetListOfRunningBaselineToolchains()
        {
            ClearIdleToolchains();
            var ids = new List<string>();
            foreach (var kvp in toolchains)
            {
                if (kvp.Value.Type == ToolchainType.Table)
                {
                    ids.Add(kvp.Key);
                }
            }
            return ids;
        }
        #endregion
    }
}
