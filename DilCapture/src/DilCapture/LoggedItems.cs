using System;
using System.Collections.Generic;
using System.Threading;
using DilCapture.Interfaces;
using BRIRIREX.CANBus;
using BRIRIREX.CANBus.Interfaces;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream;

namespace DilCapture
{
    /// <summary>
    /// Shared write-decision logic for one logged data source. All timers use ICANBus.GetTime as
    /// their clock.
    /// </summary>
    internal class LoggedItemBase
    {
        protected readonly IJsonLogger theJsonLogger;
        protected IDataRetrieval dataRetriever;
        protected double lastFullWriteTime;
        protected double lastWriteTime;
        protected ICANBus theBus;
        protected WriteTrigger theWriteTrigger;


        protected IInfoLogger DebugLogger { get; set; }

        public LoggedItemBase(IDataRetrieval retriever, ICANBus aBus, IJsonLogger aJsonLogger,
                                    WriteTrigger wt, IInfoLogger aLogger = null)
        {
            dataRetriever = retriever; //Nullable, might be instrument only
            theBus = aBus;
            theJsonLogger = aJsonLogger;
            // Defaults: a standard entry at most every 0.5 units of bus time and a full entry
            // every 10, when the Time and TimeFull flags are set.
            WriteFrequency = 0.5;
            FullWriteFrequency = 10;
            theWriteTrigger = wt;
            DebugLogger = aLogger; //Nullable
        }

        public double WriteFrequency { get; set; }
        public double FullWriteFrequency { get; set; }

        /// <summary>
        /// If write is triggerd, data capture is retrieved and written to a JSON string in the
        /// logging data store.
        /// </summary>
        protected virtual void QueryWrite()
        {
            //If neccisary to do the full write, collect and record. Requires IFullDataOut to
            //record, so don't bother waiting if we don't have the interface.
            if ((dataRetriever is IFullDataOut) && IsFullWriteTriggered())
            {
                // At most one entry per call. When both are due, the full write wins over the
                // standard write.
                WriteDataFull();
            }
            //Otherwise check if the regular data write should go ahead.
            else if (IsWriteTriggered())
            {
                WriteData();
            }
        }

        /// <summary>
        /// Immediatedly retrieves the data string in the standard JSON to record 
        /// format and records it at the logger.
        /// </summary>
        protected virtual void WriteData()
        {
            // Requires a non-null retriever. The string becomes one log entry.
            theJsonLogger.RecordData(dataRetriever.ToString());
            lastWriteTime = theBus.GetTime();
        }

        /// <summary>
        /// Immediately retrieves the data string in the Full JSON to record 
        /// format and records it at the logger.
        /// </summary>
        protected virtual void WriteDataFull()
        {
            if (dataRetriever is IFullDataOut fullDataRetriever)
            {
                theJsonLogger.RecordData(fullDataRetriever.ToStringFull());
                // A full entry counts as a standard one too, so both timers restart.
                lastWriteTime = lastFullWriteTime = theBus.GetTime();
            }
        }

        /// <summary>
        /// Boolean test for the Full write conditions; time or data-changed.
        /// </summary>
        /// <returns></returns>
        protected bool IsFullWriteTriggered()
        {
            return IsFullWriteTimeTriggered() || IsDataChangeTriggered();
        }

        /// <summary>
        /// Boolean test for the standard write conditions; time, always or data-changed.
        /// </summary>
        /// <returns></returns>
        protected bool IsWriteTriggered()
        {
            // Always skips the timing and change tests. Flags combine; for example, Time |
            // DataChanged writes on either condition.
            return ((theWriteTrigger & WriteTrigger.Always) == WriteTrigger.Always) ||
                    IsWriteTimeTriggered() || IsDataChangeTriggered();
        }

        /// <summary>
        /// Test for time condition on the Standard Json write.
        /// </summary>
        /// <returns></returns>
        protected bool IsWriteTimeTriggered()
        {
            var currentTime = theBus.GetTime();
            // Strictly greater: with WriteFrequency 0.5 and a last write at 100.0, the next timed
            // write needs a time above 100.5.
            return ((theWriteTrigger & WriteTrigger.Time) == WriteTrigger.Time) &&
                        (currentTime > lastWriteTime + WriteFrequency);
        }

        /// <summary>
        /// Test for time condition on the Full Json write.
        /// </summary>
        /// <returns></returns>
        protected bool IsFullWriteTimeTriggered()
        {
            // lastFullWriteTime starts at 0, so with TimeFull set the first check fires at once
            // unless bus time is still below FullWriteFrequency.
            return ((theWriteTrigger & WriteTrigger.TimeFull) == WriteTrigger.TimeFull) 
                && theBus.GetTime() > lastFullWriteTime + FullWriteFrequency;
        }

        /// <summary>
        /// Test for data change condition on the Standard Json write.
        /// </summary>
        /// <returns></returns>
        protected bool IsDataChangeTriggered()
        {
            // Short-circuits, so DataChanged is only called when the DataChanged flag is set.
            return ((theWriteTrigger & WriteTrigger.DataChanged) == WriteTrigger.DataChanged) &&
                dataRetriever.DataChanged();
        }

        protected void LogDebugInfo(string debugInfo)
        {
            if (DebugLogger != null)
            {
                DebugLogger.LogData(debugInfo);
            }
        }
    }    
    /// <summary>
    /// Driven by callers of Request, as opposed to the bus-driven push items.
    /// </summary>
    internal class PolledLogItem : LoggedItemBase, IPolledLogItem
    {
        protected double lastReadTime;
        protected ReadTrigger theReadTrigger;

        public PolledLogItem(IDataRetrieval retriever, ICANBus aBus, IJsonLogger aJsonLogger,
                                                                            ReadTrigger rt, WriteTrigger wt)
            :base(retriever, aBus, aJsonLogger, wt)
        {
            ReadFrequency = 0.5;
            theReadTrigger = rt;
        }

        public double ReadFrequency { get; set; }

        /// <summary>
        /// Tests the read condition and triggers a request to read in the requested 
        /// datasource data. After and if the read request is handled, the Write condition
        /// is queried (<see cref="LoggedItemBase.QueryWrite"/>).  If the data write
        /// conditions are met, a json write request is generated.
        /// </summary>
        public void Request()
        {
            // A write is considered only after a successful read, so no entry follows a failed
            // read.
            if (IsReadTriggered() && ReadData())
                QueryWrite();
        }

        protected bool ReadData()
        {
            bool retVal = false;
            // Retrievers that cannot read report false, so nothing is ever written for them here.
            if (dataRetriever is IDataReadItem rReadItem)
            {
                retVal = rReadItem.TriggerRead();
                // Only a successful read restarts the read timer, so a failed read is retried on
                // the next call.
                if (retVal) lastReadTime = theBus.GetTime();
            }
            return retVal;
        }

        protected bool IsReadTriggered()
        {
            return ((theReadTrigger & ReadTrigger.Always) == ReadTrigger.Always) ||
                    IsReadTimeTriggered();
        }

        protected bool IsReadTimeTriggered()
        {
            return ((theReadTrigger & ReadTrigger.Time) == ReadTrigger.Time) &&
                    theBus.GetTime() > lastReadTime + ReadFrequency;
        }
    }

    /// <summary>
    /// A <see cref="LoggedItemBase"/> Derivative that activates in response to 
    /// push-triggered data from the an asynchronous pdo trigger. Pushed data
    /// is passed in through the <see cref="PushData(double, byte[])"/>.
    /// </summary>
    internal class PushedLogItem : LoggedItemBase, IPdoTrigger
    {
        /// <summary>
        /// Constructor configures <c>aBus</c> to reference this instance as a <see cref="IPdoTrigger"/> .
        /// Arguments are forwarded to <see cref="LoggedItemBase"/> constructor.
        /// it for pushed triggering.
        /// </summary>
        /// <param name="key">PDO keyvalue for a CAN data frame passed to the "aBus" set.</param>
        /// <param name="retriever">The DataRetrieval instance that returns data strings on request.</param>
        /// <param name="aBus">The CanBus source for trigger events.</param>
        /// <param name="aJsonLogger">The Json logging instance. </param>
        /// <param name="wt">The configuration to use for writing strings into JSON.</param>
        public PushedLogItem(PdoKey key, IDataRetrieval retriever, ICANBus aBus, IJsonLogger aJsonLogger,
                                                                                    WriteTrigger wt)
            :base(retriever, aBus, aJsonLogger, wt)
        {
            // Registration happens in the constructor, so the bus may call PushData as soon as
            // this returns.
            aBus.AddPdoTrigger(key, this);
        }

        /// <summary>
        /// Callback for <see cref="CANBus"/>. Delivers data from triggering pdos from 
        /// targeted device. If the targeted <see cref="IDataRetrieval"/> is of the
        /// right type, the pushed data is offered to the <see cref="IDataRetrieval"/>
        /// data received method. Then the <see cref="LoggedItemBase.QueryWrite"/>
        /// routine for base class is opportuninty to write data out to the json file.
        /// </summary>
        /// <param name="timestamp">The timestamp provided by the <see cref="CANBus"/></param>
        /// <param name="pdoData">A set of bytes as delivered from a pdo.</param>
        public void PushData(double timestamp, byte[] pdoData)
        {
            // Pdo-aware retrievers take the raw bytes. Others are asked to read, and a write is
            // still considered even if that read fails.
            if (dataRetriever is IPdoDataItem pdoRetriever)
            {
                pdoRetriever.PushData(timestamp, pdoData);
            }
            else //Do a read if possible and available
            {
                ReadData(pdoData);
            }
            QueryWrite();
        }

        protected bool ReadData(byte[] pdoData)
        {
            var retVal = false;
            if (dataRetriever is IDataReadAtIndexItem indexReadItem)
            {
                // pdoData needs at least two bytes or BitConverter throws. Bytes are in machine
                // order, and the low five bits pick the slot; for example, 37 gives 5.
                UInt16 newCycleValue = BitConverter.ToUInt16(pdoData, 0);
                retVal = indexReadItem.TriggerIndexedRead((UInt16)(newCycleValue & 0x1F));
            }
            else if (dataRetriever is IDataReadItem rReadItem)
            {
                retVal = rReadItem.TriggerRead();
            }
            return retVal;
        }
    }
    /// <summary>
    /// Logs dilatometer cycles read by subindex 1 to 32. Cycles skipped between pdos are filled in,
    /// and no recently logged cycle is written twice.
    /// </summary>
    internal class DilLogItem : LoggedItemBase, IPdoTrigger
    {
        private uint current_cycle;
        /// <summary>
        /// Cycle numbers already written, trimmed to the last 32.
        /// </summary>
        private Queue<uint> recordedCycleQueue = new Queue<uint>();

        public DilLogItem(PdoKey key, IDataRetrieval retriever, ICANBus aBus, IJsonLogger aJsonLogger,
                                WriteTrigger wt, IInfoLogger aLogger = null)
            :base(retriever, aBus, aJsonLogger, wt, aLogger)
        {
            aBus.AddPdoTrigger(key, this);
        }

        public void PushData(double timestamp, byte[] pdoData)
        {
            try {
                // Serialises pushes so the cycle queue and the retriever are never used by two
                // callbacks at once.
                Monitor.Enter(this);

                ReadData(pdoData);

                if (IsWriteTriggered())
                {
                    var dilDataItem = dataRetriever as ReadDilDataItem;
                    // At most 32 cycles are filled in, matching the 32 readable subindices.
                    var gap = Math.Min(dilDataItem.GetDataGap(), 32);
                    this.current_cycle = dilDataItem.GetCycle();

                    if (gap > 1)
                    {
                        UInt32 newCycle = BitConverter.ToUInt32(pdoData, 0);
                        // Walks the missing cycles oldest first; for example, cycle 100 with gap 3
                        // reads 98, 99 and 100. If newCycle is below gap - 1 the unsigned start
                        // wraps and the loop does nothing.
                        for (UInt32 i = newCycle - gap + 1; i <= newCycle; i++)
                        {

                            // For example, cycle 64 reads subindex 32 and cycle 65 reads 1.
                            UInt16 cycleMod = (UInt16)(i & 0x1F);
                            if (cycleMod == 0) cycleMod = 32;

                            ReadData(cycleMod);

                            UInt32 dataCycle = dilDataItem.GetCycle();
                            // Skips a slot holding a cycle newer than the one just pushed, or one
                            // already written.
                            if (dataCycle <= current_cycle && !recordedCycleQueue.Contains(dataCycle))
                            {
                                recordedCycleQueue.Enqueue(dataCycle);
                                WriteData();
                            }
                        }
                    }
                    else
                    {
                        // No gap: the cycle just read is written directly.
                        this.recordedCycleQueue.Enqueue(dilDataItem.GetCycle());
                        WriteData();
                    }
                }
            }
            finally {
                // The trim runs even if a read throws, keeping the queue at 32 or fewer.
                while (this.recordedCycleQueue.Count > 32)
                {
                    this.recordedCycleQueue.Dequeue();
                }

                Monitor.Exit(this);
            }
        }

        protected bool ReadData(byte[] pdoData)
        {
            bool retVal = false;

            if (dataRetriever is IDataReadAtIndexItem indexedRead)
            {
                UInt32 newCycleValue = BitConverter.ToUInt32(pdoData, 0);
                UInt16 newCycleMod = (UInt16)(newCycleValue & 0x1F);
                // Logged before mapping, so a multiple of 32 shows subindex 0 here.
                LogDebugInfo("Dilatometer domain read at cycle: " +
                    newCycleValue.ToString() + ", subindex: " + newCycleMod.ToString());

                // Subindices run 1 to 32, so a cycle count that is a multiple of 32 reads subindex
                // 32.
                if (newCycleMod == 0) newCycleMod = 32;

                retVal = ReadData(newCycleMod);
            }

            return retVal;
        }

        private bool ReadData(UInt16 subindex)
        {
            // Only reached when the retriever is an IDataReadAtIndexItem.
            var indexedRead = dataRetriever as IDataReadAtIndexItem;
            return indexedRead.TriggerIndexedRead(subindex);
        }
    }
}
