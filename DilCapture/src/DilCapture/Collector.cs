/*
 * Builds the set of periodically polled readings for one instrument and the CAN bus, and runs one
 * polling pass on request. The constructor wires each reader to the shared bus and JSON logger
 * with its read and write triggers. Read asks every item in turn to make its request, logging any
 * exception and moving on, so one failing item does not stop the rest.
 */
using BRIRIREX.CANBus;
using BRIRIREX.CANBus.Interfaces;
using BRIRIREX.Logger.Interfaces;
using System;
using System.Collections.Generic;

namespace DilCapture
{
    class Collector
    {
        readonly List<Interfaces.IPolledLogItem> polledItems;
        readonly IInfoLogger logger;

        /// <summary>
        /// The order items are added is the order Read polls them in. Only the pressure, chamber
        /// and mode items get explicit frequencies; the others keep PolledLogItem's defaults.
        /// </summary>
        public Collector(
            Interfaces.IJsonLogger aJsonLogger,
            ICANBus aCanBus,
            Interfaces.IInstrument anInstrument,
            IInfoLogger aLogger,
            IInfoLogger debugLogger)
        {
            logger = aLogger;
            polledItems = new List<Interfaces.IPolledLogItem>();
            polledItems.Add(new PolledLogItem(new TempReadItem(anInstrument), aCanBus, aJsonLogger,
                ReadTrigger.Time,
                WriteTrigger.Time| WriteTrigger.TimeFull| WriteTrigger.DataChanged));
            PolledLogItem aPolledLog = new PolledLogItem(new FieldReadItem(anInstrument), aCanBus, aJsonLogger,
                ReadTrigger.Time,
                WriteTrigger.Time | WriteTrigger.TimeFull | WriteTrigger.DataChanged);
            polledItems.Add(aPolledLog);
            aPolledLog = new PolledLogItem(new PressureReadItem(anInstrument), aCanBus, aJsonLogger,
                ReadTrigger.Time,
                WriteTrigger.Time);
            aPolledLog.ReadFrequency = 5;
            polledItems.Add(aPolledLog);
            aPolledLog = new PolledLogItem(new ChamberReadItem(anInstrument), aCanBus, aJsonLogger,
                ReadTrigger.Time,
                WriteTrigger.Time | WriteTrigger.DataChanged);
            aPolledLog.WriteFrequency = 10;
            polledItems.Add(aPolledLog);
            // Byte-sized SDO read named "mode", from node 28 at index 0x6110, subindex 1.
            aPolledLog = new PolledLogItem(new ReadSdoItem<byte>("mode", aCanBus, 28, 0x6110, 1), aCanBus, aJsonLogger,
                ReadTrigger.Time,
                WriteTrigger.Time | WriteTrigger.DataChanged);
            aPolledLog.WriteFrequency = 0.5;
            polledItems.Add(aPolledLog);

            var aDilLog = new DilLogItem(new PdoKey(28, 1), new ReadDilDataItem(aCanBus), aCanBus, aJsonLogger,
                WriteTrigger.DataChanged, debugLogger);
        }

        public void Read()
        {
            foreach (Interfaces.IPolledLogItem pl in polledItems)
            {
                try
                {
                    pl.Request();
                }
                catch (CANBus.CanBusException ex)
                {
                    // The nested CanBusException is caught first so its message gets the "CAN
                    // error" prefix.
                    logger.LogData("CAN error: " + ex.Message);
                }
                catch (Exception ex)
                {
                    logger.LogData("General Error: " + ex.Message);
                }
            }
        }
    }
}
