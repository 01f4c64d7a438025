/*
 * Gives every caller the same lazily created SimInstrument, which wraps one local instrument
 * connection. GetNewInstrument returns that same object instead of opening a new connection, and
 * no reference count is kept. Dispose stops the wrapper's polling loop.
 */
using System;
using QuantumDesign.QDInstrument;
using QuantumDesign.QDInstrument.LocalQDInstrumentClasses;
using DilCapture.Interfaces;
using IInstrument = DilCapture.Interfaces.IInstrument;

namespace DilatometerOptionController.Hardware
{
    internal class SimInstrumentProvider : IInstrumentProvider, IDisposable
    {
        private readonly object _sync = new object();
        private QDInstrumentBase.QDInstrumentType instType;
        private object sync = new object();
        private DilCapture.Interfaces.IInstrument theInstrument = null;

        public SimInstrumentProvider(QDInstrumentBase.QDInstrumentType instType)
        {
            this.instType = instType;
        }

        private void Init()
        {
            // The null check is inside the lock, so concurrent first calls build only one wrapper
            // and one polling task.
            lock (sync)
            {
                if (theInstrument == null)
                    theInstrument = new SimInstrument((LocalQDInstrument) QDInstrumentFactory.GetQDInstrument(instType, false, "127.0.0.1", 11000));
            }
        }

        public DilCapture.Interfaces.IInstrument GetNewInstrument()
        {
            return GetInstrument();
        }

        public IInstrument GetInstrument()
        {
            Init();
            return theInstrument;
        }

        /// <summary>
        /// Stops only the background polling; the underlying instrument connection is not released
        /// here.
        /// </summary>
        public void Dispose()
        {
            ((SimInstrument) theInstrument).Cleanup();
        }
    }
}
