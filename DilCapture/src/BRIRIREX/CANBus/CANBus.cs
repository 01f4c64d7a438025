/*
 * Wraps a native CAN board library. The constructor opens the board, registers PDOHandler as the
 * received-PDO callback and starts a long-running task that polls node 28's emergency FIFO every
 * 500 ms. Callers read and write SDOs through methods that marshal values to and from unmanaged
 * buffers and turn nonzero return codes into CanBusException, with text built by
 * DescribeReturnCode and the Describe overloads. Received PDOs are routed by (node, PDO number) to
 * triggers registered with AddPdoTrigger. Emergency entries have their format strings and
 * severities fetched once per node and subindex, are formatted printf-style, and are written to
 * the error log. Dispose cancels the task, unregisters callbacks and releases the board.
 */
using System;
using System.Runtime.InteropServices;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.CANBus.Interfaces;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Text;

namespace BRIRIREX.CANBus
{
    /// <summary>
    /// Value key for the PDO trigger table. Default struct equality compares both fields, so two
    /// keys with the same node and PDO number find the same trigger.
    /// </summary>
    public struct PdoKey
    {
        readonly int _node; readonly int _pdoNum;
        public PdoKey(int node, int pdoNum)
        {
            _node = node;
            _pdoNum = pdoNum;
        }
        public override string ToString()
        {
            return "Node: " + _node + " Num: " + _pdoNum;
        }
    };
    /// <summary>
    /// Each instance owns the board handle it gets from QD_InitBoard until Dispose releases it.
    /// </summary>
    class CANBus : IDisposable, ICANBus, ITimestampProvider
    {
        #region CAN SDO Register Defines

        /// The number of the message in the emcergency message queue.
        const UInt16 EMERG_MSG_COUNT = 0x2003;//Subindex zero.
        /// Pointer to the array of error messages.
        const UInt16 EMERG_MSG_STRS_IDX = 0x2004;//Subindices 1-5.
        ///  The on/off switch for emergency messages.
        const UInt16 EMERG_MSG_ENABLE = 0x2005;//Subindex zero.
        ///  The severity level of the emergency messages.
        const UInt16 EMERG_MSG_SEVERITY_IDX = 0x2007;//Subindices 1-5.
        ///  Pops a message off the emergency message FIFO. Each read advances the FIFO by one.
        const UInt16 EMERG_MSG_READ_IDX = 0x2008;//Subindex zero
        ///  Triggers an emergency message.
        const UInt16 QD_EMERG_MSG = 0xFF00; //Subindex zero. Write only, this triggers the SendEmergency() method.
        ///  The type used for firmware loading.
        const UInt16 QD_BOOT_LOADER_TYPE = 0xFF8; //Subindex zero. Read only, reading this produces the firmware that was on the board at startup before we started it.
        #endregion

        #region Member Variables
        /// <summary>
        /// Set once by QD_InitBoard in the constructor. A zero handle makes both handlers and
        /// FlushEmergencyQueue skip their native calls.
        /// </summary>
        readonly UInt16 boardHandle;
        /// <summary>
        /// Lookup tables consulted only by DescribeReturnCode to turn native codes into text.
        /// </summary>
        readonly ErrorCodeList errorList = new ErrorCodeList();
        readonly ConfirmationCodeList confirmationList = new ConfirmationCodeList();

        /// <summary>
        /// Kept in readonly fields so the delegates handed to native code stay referenced, and are
        /// not garbage-collected, for the object's lifetime.
        /// </summary>
        readonly QD_EventDelegate pdoCallback;
        readonly QD_EventDelegate emergencyCallback;

        /// <summary>
        /// Cache keyed by (node &lt;&lt; 8) + subindex. GetEmergencyMessageString fills it so each
        /// format string and severity is read over SDO once per key. It is used only from the
        /// emergency task's call chain, which is why it has no lock.
        /// </summary>
        Dictionary<int, EmergencyString> emergencyStringDict = new Dictionary<int, EmergencyString>();
        /// <summary>
        /// Guards triggered, which EmergencyHandler sets.
        /// </summary>
        object _sync = new object();

        /// <summary>
        /// A concurrent dictionary lets AddPdoTrigger and ClearTriggers overlap with PDOHandler's
        /// lookups.
        /// </summary>
        private ConcurrentDictionary<PdoKey, IPdoTrigger> pdoTriggers;
        /// <summary>
        /// Scratch fields shared by the other native calls, PDOHandler and the emergency task; the
        /// two ReadSDO methods keep their own locals. Each method reads returnCode straight after
        /// its own native call.
        /// </summary>
        UInt16 bytesReceived;
        UInt32 confirmationCode;
        Int16 returnCode;

        /// <summary>
        /// Token from tokenSource. ServiceEmergencies checks it before its first pass and at the
        /// top of every loop pass.
        /// </summary>
        protected CancellationToken ct;
        protected Task emergencyTask;
        protected CancellationTokenSource tokenSource;
        /// <summary>
        /// Set under _sync by EmergencyHandler when an emergency object comes from node 28.
        /// </summary>
        bool triggered;
        #endregion

        #region DLL Importing
        /// <summary>
        /// Bindings to the native CanComm library. Int16 results are return codes that
        /// ErrorCodeList describes; a zero result means success.
        /// </summary>
        [DllImport("CanComm", EntryPoint = "QD_InitBoard")]
        private static extern Int16 QD_InitBoard(ref UInt16 brdHndl, UInt16 brdType, UInt16 baseAddress, byte irqNumber, byte downLoad);

        [DllImport("CanComm", EntryPoint = "QD_ReleaseBoard")]
        private static extern void QD_ReleaseBoard(UInt16 brdHndl);

        [DllImport("CanComm", EntryPoint = "QD_WriteSDO")]
        private static extern Int16 QD_WriteSDO(UInt16 brdHndl, Int32 nodeNum, byte sdoNum, UInt16 index, UInt16 subidx, UInt16 length, IntPtr data, ref UInt32 conf);

        [DllImport("CanComm", EntryPoint = "QD_ReadSDO")]
        private static extern Int16 QD_ReadSDO(UInt16 brdHndl, Int32 nodeNum, byte sdoNum, UInt16 index, UInt16 subidx, ref UInt16 length, IntPtr data, ref UInt32 conf);

        /// <summary>
        /// length starts at 0 and comes back as the reply size, which ReadSDO&lt;T&gt; checks
        /// against the size of T. timestamp receives the read's time value.
        /// </summary>
        [DllImport("CanComm", EntryPoint = "QD_ReadSDOEx")]
        private static extern Int16 QD_ReadSDOEx(UInt16 brdHndl, Int32 nodeNum, byte sdoNum, UInt16 index, UInt16 subidx,
            ref UInt16 length, IntPtr data, ref UInt32 conf, out Double timestamp);

        /// <summary>
        /// Dequeues one received PDO into node, pdoNum, length and the data buffer. PDOHandler
        /// keeps calling it until it returns nonzero.
        /// </summary>
        [DllImport("CanComm", EntryPoint = "QD_ReadPDOEx")]
        private static extern Int16 QD_ReadPDOEx(UInt16 brdHndl, ref byte nodeNum, ref byte pdoNum,
            ref byte length, IntPtr data, ref Double timestamp);

        [DllImport("CanComm", EntryPoint = "QD_SearchNode")]
        private static extern Int16 QD_SearchNode(UInt16 brdHndl, byte nodeNum);

        [DllImport("CanComm", EntryPoint = "QD_TimeStamp")]
        private static extern double QD_TimeStamp();

        /// <summary>
        /// The constructor fills only the PDO slot. Dispose passes null for all four slots.
        /// </summary>
        [DllImport("CanComm", EntryPoint = "QD_DefineCallbacks")]
        private static extern Int16 QD_DefineCallbacks (
            UInt16 brdHndl,
            QD_EventDelegate rxPdoDel,
            QD_EventDelegate emergencyDel,
            QD_EventDelegate netEventDel,
            QD_EventDelegate synchDel);

        [DllImport("CanComm", EntryPoint = "QD_SetOperational")]
        private static extern Int16 QD_SetOperational(UInt16 brdHndl, byte node);

        [DllImport("CanComm", EntryPoint = "QD_SetPreOperational")]
        private static extern Int16 QD_SetPreOperational(UInt16 brdHndl, byte node);

        [DllImport("CanComm", EntryPoint = "QD_GetEmergencyObj")]
        private static extern Int16 QD_GetEmergencyObj(UInt16 brdHandl, ref byte node, ref UInt16 errValue, ref byte errRegister, IntPtr errData);

        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// This class encapsulates the CAN bus. This is the only class other objects should use to communicate on the CAN bus.
        /// This code was developed with the PC being the master (that manages the communication). This class will only work if the PC is a CAN master.
        /// </summary>
        public CANBus()
        {
            boardHandle = 0;
            returnCode = 0;
            confirmationCode = 0;
            bytesReceived = 0;

            pdoTriggers = new ConcurrentDictionary<PdoKey, IPdoTrigger>();
            returnCode = 0;

            if (boardHandle == 0)
            {
                // Board type, base address, IRQ and download flag are all passed as zero. The
                // handle comes back through ref.
                returnCode = QD_InitBoard(ref boardHandle, 0, 0, 0, 0);
            }
            // Either a zero handle or a nonzero return code throws CanBusException before any
            // callback is registered or the task is created.
            if ((boardHandle == 0) || (returnCode != 0))
            {
                ProcessException("Unable to initialize board handle.");
            }

            // create callback structures ahead of time so pointers exist
            pdoCallback = new QD_EventDelegate(PDOHandler);
            emergencyCallback = new QD_EventDelegate(EmergencyHandler);

            // set the callback for the PDO; emergencies are polled by the emergency task
            QD_DefineCallbacks(boardHandle, pdoCallback, null, null, null);

            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            // LongRunning hints the scheduler to give the task its own thread, because
            // ServiceEmergencies loops until cancelled. The token here cancels the task only if it
            // fires before the task starts.
            emergencyTask = new Task(() => ServiceEmergencies(), tokenSource.Token, TaskCreationOptions.LongRunning);
            emergencyTask.Start();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the board is open and the emergency task is
        /// already polling before the loggers are assigned. Anything logged in that gap is dropped,
        /// because LogError and LogDebugInfo skip null loggers.
        /// </summary>
        public CANBus(IInfoLogger errorLogger, IInfoLogger debugLogger = null) : this()
        {
            ErrorLog = errorLogger;
            DebugLog = debugLogger;
        }

        #endregion
        #region Interface Functions

        /// <summary>
        /// Either logger may be null. The log helpers then do nothing.
        /// </summary>
        public IInfoLogger ErrorLog { get; set; }
        public IInfoLogger DebugLog { get; set; }
        /// <summary>
        /// This method reads an SDO from a node on the CAN bus.
        /// </summary>
        /// <param name="node"></param>address of the node on the CAN bus network. nodes are 27,28,29,30,31,32.
        /// <param name="index"></param>SDO index
        /// <param name="sub"></param>SDO subindex
        /// <param name="dataReceived"></param>Output of the structure. SDO needs to be mapped to the exact structure type for success.
        /// <returns></returns>Return code from the dll.
        public Int16 ReadSDO<T>(UInt16 node, UInt16 index, UInt16 sub, out T dataReceived, out double timestamp)
        {
            // Reads into a zero-filled 256-byte unmanaged buffer, then rejects replies longer than
            // Marshal.SizeOf of T. A shorter reply is accepted, and the bytes beyond it stay zero.
            // Example: T = byte (size 1) with readLength 4 throws; with readLength 1 the first
            // byte is returned.
            IntPtr dataPtr = IntPtr.Zero;
            T sdoReceived = default(T);
            Int16 readCode = 0;
            UInt16 readLength = 0;
            UInt32 readConf = 0;
            try
            {
                // Copying the zeroed array in means unreplied bytes read as zero rather than
                // whatever AllocHGlobal returned.
                Byte[] data = new Byte[256];
                dataPtr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, dataPtr, data.Length);
                // SDO channel 1 is fixed. Length, confirmation and result are locals here, not the
                // shared scratch fields.
                readCode = QD_ReadSDOEx(boardHandle, node, 1, index, sub, ref readLength, dataPtr, ref readConf, out timestamp);

                // Every failure throws, so when this method returns, readCode is always 0. Callers
                // see errors only as CanBusException, while the finally block still frees the
                // buffer.
                if (readCode != 0)
                {
                    ProcessException("QD_ReadSDO failed with " + DescribeReturnCode(readCode, readConf) + ", " + Describe(node, index, sub));
                }
                else if (Marshal.SizeOf(sdoReceived) < readLength)
                {
                    ProcessException("QD_ReadSDO failed. Received data length greater than expected, " + Describe(node, index, sub));
                }
                else
                {
                    // PtrToStructure builds a new boxed T from the buffer, using the runtime type
                    // of default(T).
                    sdoReceived = (T)Marshal.PtrToStructure(dataPtr, sdoReceived.GetType());
                }
            }
            finally
            {
                Marshal.FreeHGlobal(dataPtr);
            }
            dataReceived = sdoReceived;
            return readCode;
        }


        /// <summary>
        /// Same read as the generic overload, but the buffer is decoded as a zero-terminated ANSI
        /// string with no length check. When the node sends no terminator, the zero-filled buffer
        /// ends the string after a reply shorter than 256 bytes. As in the generic overload, a
        /// returned value is always 0.
        /// </summary>
        public Int16 ReadSDO(UInt16 node, UInt16 index, UInt16 sub, out String str, out double timestamp)
        {
            IntPtr dataPtr = IntPtr.Zero;
            str = "";
            Int16 readCode = 0;
            UInt16 readLength = 0;
            UInt32 readConf = 0;
            try
            {
                Byte[] data = new Byte[256];
                dataPtr = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, dataPtr, data.Length);
                readCode = QD_ReadSDOEx(boardHandle, node, 1, index, sub, ref readLength, dataPtr, ref readConf, out timestamp);

                if (readCode != 0)
                {
                    ProcessException("QD_ReadSDO failed with " + DescribeReturnCode(readCode, readConf) + ", " + Describe(node, index, sub));
                }
                else
                {
                    str = Marshal.PtrToStringAnsi(dataPtr);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(dataPtr);
            }
            return readCode;
        }


        /// <summary>
        /// This method writes a structure and its data to an SDO on the CAN bus.
        /// </summary>
        /// <param name="node"></param> Address of the node on the CAN bus.
        /// <param name="index"></param> Index of the SDO to write that the node is mapped to.
        /// <param name="sub"></param> Subindex of the SDO and the member of the structure that is to be sent to the node.
        /// <param name="arg"></param> argument to sent that must be defined as a structure of some type.
        /// <returns></returns> the return code from the DLL
        public Int16 WriteSDO<T>(UInt16 node, UInt16 index, UInt16 sub, T arg)
        {
            // Marshals arg into a buffer of exactly Marshal.SizeOf(arg) bytes and sends that
            // length. Example: a Pack=1 struct holding a UInt16 and a byte sends 3 bytes.
            IntPtr dataPtr = IntPtr.Zero;
            // The scratch field bytesReceived carries the size of arg. That size is used both for
            // the allocation and as the length sent.
            bytesReceived = (UInt16)Marshal.SizeOf(arg);
            returnCode = 0;
            try
            {
                dataPtr = Marshal.AllocHGlobal(bytesReceived);
                Marshal.StructureToPtr(arg, dataPtr, true);
                returnCode = QD_WriteSDO(boardHandle, node, 1, index, sub, bytesReceived, dataPtr, ref confirmationCode);
                // Nonzero codes throw, so a value returned from here is always 0.
                if (returnCode != 0)
                {
                    ProcessException("QD_WriteSDO failed with " + DescribeReturnCode(returnCode, confirmationCode) + ", " + Describe(node, index, sub));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(dataPtr);
            }
            return returnCode;
        }
        /// <summary>
        /// This method tells a node to be in the operational state (vs pre-operational, or reset.) Only the PC can send this message.
        /// This message is the CAN "NMT" message for changing network management states
        /// </summary>
        /// <param name="node"></param> Address of the node on the network.
        /// <returns></returns> Returns the return code from the dll.
        public Int16 SetOperational(byte node)
        {
            // Unlike the SDO methods, a failure does not throw. The caller must check the returned
            // code.
            returnCode = QD_SetOperational(boardHandle, node);
            return returnCode;
        }
        /// <summary>
        /// This method tells a node to be in the pre-operational state (vs operational, or reset.) Only the PC can send this message.
        /// This message is the CAN "NMT" message for changing network management states
        /// </summary>
        /// <param name="node"></param> Address of the node on the network
        /// <returns></returns> Returns the return code from the dll.
        public Int16 SetPreOperational(byte node)
        {
            returnCode = QD_SetPreOperational(boardHandle, node);
            return returnCode;
        }
        /// <summary>
        /// Checks to see if a specific address is online
        /// </summary>
        /// <param name="theNode"></param> Address to check.
        /// <returns></returns>True if the node is present.
        public Boolean CheckNode(byte theNode)
        {
            // Any nonzero code, not only "Node was not found", counts as absent.
            returnCode = QD_SearchNode(boardHandle, theNode);
            return (0 == returnCode);
        }


        public double GetTime()
        {
            return QD_TimeStamp();
        }

        /// <summary>
        /// This adds an item to be triggered (push data) into when a certain PDO is received.
        /// </summary>
        /// <param name="key">Address of the node and number of the PDO it is looking for.</param>
        /// <param name="triggeredItem">reference to push the data to when the PDO is received.</param>
        public void AddPdoTrigger(PdoKey key, IPdoTrigger triggeredItem)
        {

            LogDebugInfo("Pdo Trigger Added: " + key);
            // Indexer assignment replaces any trigger already under the same key, so each node/PDO
            // pair has at most one receiver.
            pdoTriggers[key] = triggeredItem;
        }

        /// <summary>
        /// After clearing, PDOHandler still drains the native queue but discards every frame.
        /// </summary>
        public void ClearTriggers()
        {
            pdoTriggers.Clear();
        }

        /// <summary>
        /// The destructor releases the hardware so it can be picked up by another module.
        /// </summary>
        public void Dispose()
        {
            // The order matters. The polling task stops first so it makes no more SDO reads on the
            // handle; triggers are then dropped and callbacks unregistered before the board is
            // released.
            tokenSource.Cancel();
            try
            {
                // Wait throws AggregateException when the task ended as cancelled, for example
                // when ServiceEmergencies' first ThrowIfCancellationRequested fires. That outcome
                // is expected during disposal and is ignored.
                emergencyTask.Wait();
            }
            catch (AggregateException)
            {
            }
            ClearTriggers();
            QD_DefineCallbacks(boardHandle, null, null, null, null);
            QD_ReleaseBoard(boardHandle);
        }

        public string GetTimeStr()
        {
            // Formats the native timestamp with the current culture's default double format.
            return QD_TimeStamp().ToString();
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Matches QD_EventDelegate and ignores both arguments. It fetches one emergency object
        /// into an 8-byte data buffer and sets triggered only when the object came from node 28;
        /// objects from other nodes are read and dropped.
        /// </summary>
        private void EmergencyHandler(byte queNum, byte canLine)
        {
            byte node = 0;
            UInt16 errValue = 0;
            byte errReg = 0;
            IntPtr nPtr = IntPtr.Zero;

            returnCode = 0;

            if (boardHandle != 0)
            {
                nPtr = Marshal.AllocHGlobal(8);
                try
                {
                    returnCode = QD_GetEmergencyObj(boardHandle, ref node, ref errValue, ref errReg, nPtr);
                    if (returnCode == 0)
                    {
                        if(node == 28)
                        {
                            // service the emergency task
                            lock (_sync)
                            {
                                triggered = true;
                            }
                        }
                    }
                }
                catch (CanBusException ex)
                {
                    // Neither catch rethrows, so no exception leaves the handler. The two types
                    // differ only in the log prefix.
                    LogError("CAN error: " + ex.Message);
                }
                catch (Exception ex)
                {
                    LogError("General Error: " + ex.Message);
                }
                finally
                {
                    Marshal.FreeHGlobal(nPtr);
                }
            }
        }

        /// <summary>
        /// Body of the long-running task. It drains node 28's emergency FIFO, then sleeps 500 ms,
        /// until cancelled. Any exception that escapes FlushEmergencyQueue ends the loop silently,
        /// and polling does not resume.
        /// </summary>
        private void ServiceEmergencies()
        {
            // This sits outside the try, so cancellation before the first pass ends the task in
            // the Canceled state that Dispose tolerates.
            ct.ThrowIfCancellationRequested();

            try
            {
                while (true)
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }
                    FlushEmergencyQueue(28);
                    // Thread.Sleep does not watch the token, so Dispose can wait up to 500 ms plus
                    // one flush for the loop to notice cancellation.
                    Thread.Sleep(500);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pops entries while the node reports a nonzero count, then logs them once the reads are
        /// done. A failed read stops the popping, but entries already collected are still logged.
        /// Example: count 2, pop, count 1, pop, count 0, break: two log lines.
        /// </summary>
        private void FlushEmergencyQueue(UInt16 nodeNo)
        {
            List<EmergencyStruct>  msgList = new List<EmergencyStruct>();

            if (boardHandle != 0)
            {
                try
                {
                    double timestamp;
                    bool emergenciesRead = true;
                    byte msgCount;
                    while(emergenciesRead)
                    {
                        // The count is read again before every pop, because each pop changes the
                        // node's FIFO. The loop ends only on a zero count or an exception.
                        this.ReadSDO(nodeNo, EMERG_MSG_COUNT, 0, out msgCount, out timestamp);  // read the number of messages
                        if (msgCount == 0)
                            break;      // we're done
                        // got at least one, read it
                        EmergencyStruct emergencyMsg = new EmergencyStruct();
                        // The reply must fit EmergencyStruct's 12 bytes, or ReadSDO throws and the
                        // catch below ends the draining.
                        this.ReadSDO(nodeNo, EMERG_MSG_READ_IDX, 0, out emergencyMsg, out timestamp);
                        msgList.Add(emergencyMsg);
                    }
               }
                catch (Exception )
                {
                }
            }

            EmergencyString emergencyString;
            foreach (EmergencyStruct emergencyMsg in msgList)
            {
                // The boolean result is not checked. On failure the out value is a default
                // EmergencyString, and a line is still logged for that entry.
                GetEmergencyMessageString(emergencyMsg, nodeNo, out emergencyString);
                LogError(String.Format("{0:G} - {1:G}", emergencyString.severity, emergencyString.message));
            }
        }

        /// <summary>
        /// Key example: node 28, subIndex 3 gives (28 &lt;&lt; 8) + 3 = 7171. Subindex values up to
        /// 255 keep keys for different nodes apart.
        /// </summary>
        private bool GetEmergencyMessageString(EmergencyStruct msg, UInt16 node, out EmergencyString emergencyString)
        {
            // compute index into dictionary for this string (limits use of SDO reads)
            int emergencyStringDictIdx = ((int)node << 8) + msg.subIndex;

            if (!emergencyStringDict.ContainsKey(emergencyStringDictIdx))
            {
                // string not there, so see if it exists on the node
                string msgStr;
                double timestamp;
                Int64 tmpEnum;

                try
                {
                    // get the format string
                    ReadSDO(node, EMERG_MSG_STRS_IDX, msg.subIndex, out msgStr, out timestamp);
                    // EmergencyString is a struct, so the copy taken from the cache further down
                    // is what FormatEmergMsg rewrites. The cached entry keeps the raw format text
                    // for later messages.
                    emergencyString.message = msgStr;  // start it out with just the format string

                    // get the message severity       
                    ReadSDO(node, EMERG_MSG_SEVERITY_IDX, msg.subIndex, out tmpEnum, out timestamp);

                    // convert the message severity to the enum we want
                    switch (tmpEnum)
                    {
                        // Severity is read as Int64, so a reply of up to 8 bytes is accepted, with
                        // missing high bytes left zero. Codes 0-1 map to info, 2-3 to warning and
                        // 4-5 to error; any other value falls back to info.
                        case 0:
                        case 1:
                            emergencyString.severity = emSeverity.INFO_MESSAGE;
                            break;
                        case 2:
                        case 3:
                            emergencyString.severity = emSeverity.WARNING_MESSAGE;
                            break;
                        case 4:
                        case 5:
                            emergencyString.severity = emSeverity.ERROR_MESSAGE;
                            break;
                        default:
                            emergencyString.severity = emSeverity.INFO_MESSAGE;
                            break;
                    }
                }
                catch (Exception )
                {
                    // failed to get the message  either not there or got scrambled on the wire, so abort it
                    emergencyString = new EmergencyString();
                    // Nothing is cached on failure, so the next entry with this key retries both
                    // SDO reads.
                    return (false);
                }

                // if here, got the format string and message type, so store it for future use
                emergencyStringDict[emergencyStringDictIdx] = emergencyString;  
            }

            // if here have a string for this emergency, so use it and format the supplied data into it;
            // retrieve the message string
            emergencyString = emergencyStringDict[emergencyStringDictIdx];
            
            // then format it
            FormatEmergMsg(node, msg, ref emergencyString);
            return (true);
        }

        /// <summary>
        /// Only the first % decides the type. u, d and x fill up to two placeholders from data
        /// bytes 0-1 and 2-3; ld, lu, lx, f, g and e fill one from bytes 0-3. All bytes are read in
        /// host byte order through BitConverter. Each value is inserted just before its %, and then
        /// every matching token is removed. Example: "T=%u max %u" with bytes 2C 01 F4 01 becomes
        /// "T=300 max 500".
        /// </summary>
        private bool FormatEmergMsg(UInt16 node, EmergencyStruct emergency, ref EmergencyString emString)
        {

            // format the message
            int msgIdx = emString.message.IndexOf("%");
            // Text with no % gets the "Node n message:" prefix instead and skips the final wrap.
            if (msgIdx == -1)
            {
                // no format args, just send the text straigt up
                emString.message = String.Format("Node {0:D} message: {1:G}", node, emString.message);
                return (true);
            }

            // Takes two characters when the letter after % is 'l' (as in "ld"), otherwise one.
            // Math.Min keeps a % or %l at the very end from reading past the text; that case
            // yields a type matching no branch.
            String msgType = (msgIdx + 1 < emString.message.Length && emString.message[msgIdx + 1] == 'l') ?  emString.message.Substring(msgIdx + 1, Math.Min(2, emString.message.Length - msgIdx - 1)) : emString.message.Substring(msgIdx + 1, Math.Min(1, emString.message.Length - msgIdx - 1));
            if (msgType == "u")
            {
                // two placeholders
                emString.message = emString.message.Insert(msgIdx, string.Format("{0:D}", BitConverter.ToUInt16(emergency.data.ToByteArray(), 0)));
                // The first % has moved right by the inserted text. This searches past it for the
                // second placeholder; if there is none, only one value is inserted.
                msgIdx = emString.message.IndexOf("%", emString.message.IndexOf("%", msgIdx) + 1);
                if (msgIdx >= 0) emString.message = emString.message.Insert(msgIdx, string.Format("{0:D}", BitConverter.ToUInt16(emergency.data.ToByteArray(), 2)));
                String new_str = "%u";
                // Replace strips every "%u", including any beyond the second that received no
                // value.
                emString.message = emString.message.Replace(new_str, "");
            }
            else if (msgType == "d")
            {
                emString.message = emString.message.Insert(msgIdx, String.Format("{0:D}", BitConverter.ToInt16(emergency.data.ToByteArray(), 0)));
                msgIdx = emString.message.IndexOf("%", emString.message.IndexOf("%", msgIdx) + 1);
                if (msgIdx >= 0) emString.message = emString.message.Insert(msgIdx, String.Format("{0:D}", BitConverter.ToInt16(emergency.data.ToByteArray(), 2)));
                String new_str = "%d";
                emString.message = emString.message.Replace(new_str, "");
            }
            else if (msgType == "x")
            {
                emString.message = emString.message.Insert(msgIdx, String.Format("{0:X}", BitConverter.ToUInt16(emergency.data.ToByteArray(), 0)));
                msgIdx = emString.message.IndexOf("%", emString.message.IndexOf("%", msgIdx) + 1);
                if (msgIdx >= 0) emString.message = emString.message.Insert(msgIdx, String.Format("{0:X}", BitConverter.ToUInt16(emergency.data.ToByteArray(), 2)));
                String new_str = "%x";
                emString.message = emString.message.Replace(new_str, "");
            }
            else if (msgType == "ld")
            {
                emString.message = emString.message.Insert(msgIdx, String.Format("{0:D}", BitConverter.ToUInt32(emergency.data.ToByteArray(), 0)));
                String new_str = "%ld";
                emString.message = emString.message.Replace(new_str, "");
            }
            else if (msgType == "lu")
            {
                emString.message = emString.message.Insert(msgIdx, String.Format("{0:D}", BitConverter.ToUInt32(emergency.data.ToByteArray(), 0)));
                String new_str = "%lu";
                emString.message = emString.message.Replace(new_str, "");
            }
            else if (msgType == "lx")
            {
                emString.message = emString.message.Insert(msgIdx, String.Format("{0:X}", BitConverter.ToUInt32(emergency.data.ToByteArray(), 0)));
                String new_str = "%lx";
                emString.message = emString.message.Replace(new_str, "");
            }
            else if (msgType == "f")
            {
                // f and g both print in fixed-point "F" format with the culture's default decimal
                // count. e uses exponential format.
                emString.message = emString.message.Insert(msgIdx, String.Format("{0:F}", BitConverter.ToSingle(emergency.data.ToByteArray(), 0)));
                String new_str = "%f";
                emString.message = emString.message.Replace(new_str, "");
            }
            else if (msgType == "g")
            {
                emString.message = emString.message.Insert(msgIdx, String.Format("{0:F}", BitConverter.ToSingle(emergency.data.ToByteArray(), 0)));
                String new_str = "%g";
                emString.message = emString.message.Replace(new_str, "");
            }
            else if (msgType == "e")
            {
                emString.message = emString.message.Insert(msgIdx, String.Format("{0:E}", BitConverter.ToSingle(emergency.data.ToByteArray(), 0)));
                String new_str = "%e";
                emString.message = emString.message.Replace(new_str, "");
            }
        // Every message that contains a %, including one whose type matched no branch and so keeps
        // its raw % text, gets this prefix.
        emString.message = String.Format("Log message from node {0:D}: {1:G}", node, emString.message);

        return (true);
        }

        /// <summary>
        /// Registered as the received-PDO callback and ignores its arguments. It drains the native
        /// queue until QD_ReadPDOEx returns nonzero, forwarding each frame whose (node, PDO number)
        /// has a trigger. Frames without a trigger are dequeued and discarded.
        /// </summary>
        private void PDOHandler(byte queNum, byte canLine)
        {
            byte node = 0;
            byte pdoNum = 0;
            byte length = 0;
            IntPtr dataPtr = IntPtr.Zero;
            double timestamp = 0;
            // returnCode is the shared scratch field and doubles as the loop condition, so it must
            // be reset to 0 here for the loop to run.
            returnCode = 0;
            if (boardHandle != 0)
            {
                try
                {
                    // One 256-byte buffer is reused for every frame. Each payload is copied into a
                    // fresh array of exactly length bytes, so triggers never hold the reused
                    // buffer.
                    dataPtr = Marshal.AllocHGlobal(0x100);
                    while (returnCode == 0)
                    {
                        returnCode = QD_ReadPDOEx(boardHandle, ref node, ref pdoNum, ref length, dataPtr, ref timestamp);
                        if (returnCode == 0)
                        {
                            PdoKey key = new PdoKey(node, pdoNum);
                            if (pdoTriggers.ContainsKey(key))
                            {
                                Byte[] data = new Byte[length];
                                Marshal.Copy(dataPtr, data, 0, length);
                                LogDebugInfo("PDO " + key + " received with payload " + Convert.ToBase64String(data));
                                // PushData runs inside this callback. An exception it throws is
                                // logged by a catch below and ends this drain pass.
                                pdoTriggers[key].PushData(timestamp, data);
                            }
                        }
                    }
                }
                catch (CanBusException ex)
                {
                    LogError("CAN error: " + ex.Message);
                }
                catch (Exception ex)
                {
                    LogError("General Error: " + ex.Message);
                }
                finally
                {
                    Marshal.FreeHGlobal(dataPtr);
                }            
            }
        }

        /// <summary>
        /// Only code 4 appends the confirmation code. Example: code 4 with conf 0x06020000 gives
        /// "return code=4 (Command was aborted by module), , conf code=0x06020000 (Object does not
        /// exist in the object dictionary.)". Other codes end with "), ".
        /// </summary>
        private string DescribeReturnCode(int returnCode, UInt32 confirmationCode = 0)
        {
            StringBuilder desc = new StringBuilder("return code=");
            desc.Append(returnCode);
            desc.Append(" (");
            desc.Append(errorList.GetDescription(returnCode));
            desc.Append("), ");
            if (returnCode == 4)
            {
                // abort returned. Add more description
                desc.Append(", conf code=");
                desc.Append("0x" + confirmationCode.ToString("X8"));
                if (confirmationCode != 0)
                {
                    desc.Append(" (");
                    desc.Append(confirmationList.GetDescription(confirmationCode));
                    desc.Append(")");
                }
            }
            return desc.ToString();
        }

        /// <summary>
        /// Confirmation is left at its default 0. For code 4 the text therefore shows "conf
        /// code=0x00000000" with no description.
        /// </summary>
        private string Describe(string errorMessage, byte node, int returnCode)
        {
            StringBuilder desc = new StringBuilder();
            desc.Append(errorMessage);
            desc.Append(": node=");
            desc.Append(node);
            desc.Append(", ");
            desc.Append(DescribeReturnCode(returnCode));
            return desc.ToString();
        }

        /// <summary>
        /// Example: node 28, index 0x2004, sub 3 gives "node=28, idx=0x2004.3". The subindex is
        /// unpadded hex, so sub 10 shows as "A".
        /// </summary>
        private string Describe(UInt16 node, UInt16 index, UInt16 subIndex)
        {

            StringBuilder desc = new StringBuilder("node=");
            desc.Append(node);
            desc.Append(", idx=0x");
            desc.Append(index.ToString("X4") + "." + subIndex.ToString("X"));  
            return desc.ToString();
        }

        /// <summary>
        /// Location text followed by the return-code text, with the confirmation code at its
        /// default 0.
        /// </summary>
        private string Describe(UInt16 node, UInt16 index, UInt16 subIndex, int returnCode)
        {
            StringBuilder desc = new StringBuilder(Describe(node, index, subIndex));
            desc.Append(", ");
            desc.Append(DescribeReturnCode(returnCode));
            return desc.ToString();
        }

        /// <summary>
        /// value must be non-null, since its runtime type name is written after the message. node
        /// is widened from byte for the location text.
        /// </summary>
        private string Describe(string errorMessage, object value, byte node, UInt16 index, UInt16 subIndex, int returnCode, UInt32 confirmationCode = 0)
        {
            StringBuilder desc = new StringBuilder();
            desc.Append(errorMessage);
            desc.Append(" ");
            desc.Append(value.GetType().FullName);
            desc.Append(" ");
            desc.Append(Describe(node, index, subIndex));
            desc.Append(", ");
            desc.Append(DescribeReturnCode(returnCode, confirmationCode));
            return desc.ToString();
        }

        private void ProcessException(string message, byte node, int returnCode)
        {
            ProcessException(Describe(message, node, returnCode));
        }

        /// <summary>
        /// Always throws. Callers rely on this to skip their success path, and their finally blocks
        /// still free native buffers.
        /// </summary>
        private void ProcessException(string message)
        {
            throw new CanBusException(message);
        }

        /// <summary>
        /// Writes the expected and received counts before the location text, then throws through
        /// ProcessException.
        /// </summary>
        private void ProcessWrongNumberOfBytesReceived(string function, int bytesExpected, UInt16 bytesReceived, byte node, UInt16 index, UInt16 subIndex)
        {
            StringBuilder desc = new StringBuilder(function);
            desc.Append(": wrong number of bytes (expected=");
            desc.Append(bytesExpected);
            desc.Append(", received=");
            desc.Append(bytesReceived);
            desc.Append(")");
            desc.Append(", ");
            desc.Append(Describe(node, index, subIndex));
            ProcessException(desc.ToString());
        }

        private void LogError(string errorMessage)
        {
            if (ErrorLog != null) ErrorLog.LogData(errorMessage);
        }

        private void LogDebugInfo(string debugMessage)
        {
            if (DebugLog != null) DebugLog.LogData(debugMessage);
        }

        #endregion
        #region Data Structures
        /// <summary>
        /// Eight single-byte fields with Pack=1 form an exact 8-byte block, the data part of an
        /// emergency entry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct EmergencyData
        {
            public byte b0;
            public byte b1;
            public byte b2;
            public byte b3;
            public byte b4;
            public byte b5;
            public byte b6;
            public byte b7;

            /// <summary>
            /// Clamps the request to the struct: the start is capped at 7 and the length at the
            /// bytes left. Example: start 6, length 4 gives remainder 2, so b6 and b7 are returned.
            /// </summary>
            public byte[] ToByteArray(UInt32 startIdx, UInt32 length)
            {
                startIdx = startIdx > 7 ? 7 : startIdx;  	// sanity check the start address
                UInt32 remainder = 8 - startIdx;   		    // how many bytes are left in the struct
                length = length > remainder ? remainder : length; 	// sanity check the length
                IntPtr iPtr = Marshal.AllocHGlobal(8);  // get the memory for the whole struct
                try
                {
                    // Marshalling through unmanaged memory yields the bytes in field order, b0
                    // through b7.
                    Marshal.StructureToPtr(this, iPtr, true);			// structure to Ptr
                    byte[] theData = new byte[length];				    // data buffer to return
                    Marshal.Copy(IntPtr.Add(iPtr, (int)startIdx), theData, 0, (int)length);		// copy to return buffer
                    return (theData);
                }
                finally
                {
                    Marshal.FreeHGlobal(iPtr);
                }
            }
            /// <summary>
            /// All 8 bytes. FormatEmergMsg reads values at offsets 0 and 2 from this.
            /// </summary>
            public byte[] ToByteArray()
            {
                return (ToByteArray(0, 8));
            }
        }

        internal class CanBusException : Exception
        {
            public CanBusException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// The Int32 number is widened to Int64 and compared that way by GetDescription. Signed
        /// return codes and confirmation codes therefore share one lookup.
        /// </summary>
        internal class ResultCode
        {
            public ResultCode(Int32 number, string description)
            {
                Number = number;
                Description = description;
            }

            public Int64 Number { get; private set; }
            public String Description { get; private set; }
        }

        internal class ResultCodeList
        {
            public ResultCode[] list;
            /// <summary>
            /// Linear search that returns the first match. Unknown codes give a fixed marker text
            /// instead of throwing.
            /// </summary>
            public string GetDescription(Int64 codeNumber)
            {
                foreach (ResultCode code in list)
                {
                    if (code.Number == codeNumber)
                    {
                        return code.Description;
                    }
                }
                return "***Unrecognized code number***";
            }
        }

        /// <summary>
        /// The array size must equal the number of entries, currently 31. An unset slot would be
        /// null and make GetDescription throw. Codes 1 and -1 share the same text.
        /// </summary>
        internal class ErrorCodeList : ResultCodeList
        {
            public ErrorCodeList()
            {
                list = new ResultCode[31];
                list[0] = new ResultCode(10, "SDO timeout");
                list[1] = new ResultCode(9, "The Queue is empty");
                list[2] = new ResultCode(8, "The USB device is busy");
                list[3] = new ResultCode(7, "The USB device is initialized");
                list[4] = new ResultCode(6, "The USB device was not initialized");
                list[5] = new ResultCode(5, "Node was not found");
                list[6] = new ResultCode(4, "Command was aborted by module");
                list[7] = new ResultCode(3, "Invalid parameter");
                list[8] = new ResultCode(2, "Cal error");
                list[9] = new ResultCode(1, "Unspecified error in call");
                list[10] = new ResultCode(0, "Call was successful");
                list[11] = new ResultCode(-1, "Unspecified error in call");
                list[12] = new ResultCode(-2, "Interface error");
                list[13] = new ResultCode(-3, "Invalid Selection or length");
                list[14] = new ResultCode(-4, "Request has been aborted");
                list[15] = new ResultCode(-5, "Another thread is using this routine");
                list[16] = new ResultCode(-6, "Queue is empty");
                list[17] = new ResultCode(-7, "Invalid handle passed");
                list[18] = new ResultCode(-8, "Device is disabled");
                list[19] = new ResultCode(-27, "Device is not responding");
                list[20] = new ResultCode(-28, "Invalid parameter value or null pointer");
                list[21] = new ResultCode(-30, "Communication error");
                list[22] = new ResultCode(-32, "Unsuitable version of firmware");
                list[23] = new ResultCode(-34, "Node or device not found");
                list[24] = new ResultCode(-35, "Previous resqust still processing");
                list[25] = new ResultCode(-36, "Data has not been requested");
                list[26] = new ResultCode(-37, "Device already in use");
                list[27] = new ResultCode(-38, "Request has timed out");
                list[28] = new ResultCode(-39, "No new message");
                list[29] = new ResultCode(-40, "Data or request was not sent");
                list[30] = new ResultCode(-41, "Indication has wrong transfer direction");
            }
        }

        /// <summary>
        /// 32 confirmation codes. The entry for 0 is never looked up by DescribeReturnCode, which
        /// skips the description when the code is 0.
        /// </summary>
        internal class ConfirmationCodeList : ResultCodeList
        {
            public ConfirmationCodeList()
            {
                list = new ResultCode[32];
                list[0] = new ResultCode(0, "Normal");
                list[1] = new ResultCode(0x05030000, "Toggle bit not alternated.");
                list[2] = new ResultCode(0x05040000, "SDO protocol timed out.");
                list[3] = new ResultCode(0x05040001, "Client/server command specified not valid or unknown.");
                list[4] = new ResultCode(0x05040002, "Invalid block size (block mode only).");
                list[5] = new ResultCode(0x05040003, "Invalid sequence number (block mode only).");
                list[6] = new ResultCode(0x05040004, "CRC error (block mode only).");
                list[7] = new ResultCode(0x05040005, "Out of memory.");
                list[8] = new ResultCode(0x06010000, "Unsupported access to an object.");
                list[9] = new ResultCode(0x06010001, "Attempt to read a write-only object.");
                list[10] = new ResultCode(0x06010002, "Attempt to write a read-only object.");
                list[11] = new ResultCode(0x06020000, "Object does not exist in the object dictionary.");
                list[12] = new ResultCode(0x06040041, "Object cannot be mapped to the PDO.");
                list[13] = new ResultCode(0x06040042, "Length of objects mapped would exceed PDO length.");
                list[14] = new ResultCode(0x06040043, "General parameter incompatibility reason.");
                list[15] = new ResultCode(0x06040047, "General internal incompatibility in the device.");
                list[16] = new ResultCode(0x06060000, "Access failed due to a hardware error.");
                list[17] = new ResultCode(0x06070010, "Data type or length of service param does not match.");
                list[18] = new ResultCode(0x06070012, "Data type or length of service param too high.");
                list[19] = new ResultCode(0x06070013, "Data type or length of service param too low.");
                list[20] = new ResultCode(0x06090011, "Sub-index does not exist.");
                list[21] = new ResultCode(0x06090030, "Value range of parameter exceeded (only for write access).");
                list[22] = new ResultCode(0x06090031, "Value of parameter written too high.");
                list[23] = new ResultCode(0x06090032, "Value of parameter written too low.");
                list[24] = new ResultCode(0x06090036, "Maximum value is less than minimum value.");
                list[25] = new ResultCode(0x060A0023, "Resource not available.");
                list[26] = new ResultCode(0x08000000, "General error.");
                list[27] = new ResultCode(0x08000020, "Data cannot be transferred or stored to the application.");
                list[28] = new ResultCode(0x08000021, "Data cannot be transferred or stored because of local control.");
                list[29] = new ResultCode(0x08000022, "Data cannot be transferred or stored because of device state.");
                list[30] = new ResultCode(0x08000023, "No object dictionary is present. May be due to dynamic generation failure or file error.");
                list[31] = new ResultCode(0x08000024, "No data available");
            }
        }

        /// <summary>
        /// message holds the node's raw format text until FormatEmergMsg rewrites a copy. severity
        /// comes from the mapping in GetEmergencyMessageString.
        /// </summary>
        internal struct EmergencyString
        {
            public string message;
            public emSeverity severity;
        }

        /// <summary>
        /// With Pack=1, errorCode occupies bytes 0-1, subIndex byte 2, reserved byte 3 and data
        /// bytes 4-11, 12 bytes in all. subIndex selects the format string and severity entries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct EmergencyStruct
        {
            public UInt16 errorCode;
            public byte subIndex;
            public byte reserved;
            public EmergencyData data;
        }

        
        /// <summary>
        /// Shape of the native callbacks. Both handlers here ignore the two arguments.
        /// </summary>
        private delegate void QD_EventDelegate(byte queue_num, byte canline);
        #endregion
    }
}
