/*
 * Hands out instrument wrappers connected to the instrument service on the local machine.
 * GetInstrument lazily creates a single shared wrapper and raises its count on every call, while
 * GetNewInstrument opens a separate connection each time and starts its count at one.
 */
using QuantumDesign.QDInstrument;
using QuantumDesign.QDInstrument.LocalQDInstrumentClasses;
using DilCapture.Interfaces;

namespace DilatometerOptionController.Hardware
{
    internal class InstrumentProvider : IInstrumentProvider
    {
        private readonly object _sync = new object();
        private QDInstrumentBase.QDInstrumentType instType;
        private object sync = new object();
        private DilCapture.Interfaces.IInstrument theInstrument = null;

        public InstrumentProvider(QDInstrumentBase.QDInstrumentType instType)
        {
            this.instType = instType;
        }

        private void Init()
        {
            // The null check sits inside the lock, so concurrent first calls create only one
            // shared wrapper.
            lock (sync)
            {
                if (theInstrument == null)
                    theInstrument = new DilCapture.QDInstrument((LocalQDInstrument) QDInstrumentFactory.GetQDInstrument(instType, false, "127.0.0.1", 11000));
            }
        }

        public DilCapture.Interfaces.IInstrument GetInstrument()
        {
            Init();
            // Each call adds one holder, so every caller must Dispose the result once for the
            // shared connection to be released after the last one.
            theInstrument.IncrementRefcount();
            return theInstrument;
        }

        public DilCapture.Interfaces.IInstrument GetNewInstrument()
        {
            // This connection is independent of the shared one; a single Dispose from its caller
            // releases it.
            DilCapture.QDInstrument instrument = new DilCapture.QDInstrument((LocalQDInstrument) QDInstrumentFactory.GetQDInstrument(instType, false, "127.0.0.1", 11000));
            instrument.IncrementRefcount();
            return instrument;
        }
    }
}
