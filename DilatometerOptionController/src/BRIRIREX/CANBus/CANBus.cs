using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BRIRIREX.CANBus.Interfaces;
using BRIRIREX.Logger.Interfaces;

namespace BRIRIREX.CANBus
{
    /// <summary>
    /// Owns one card handle from construction to Dispose, forwards incoming PDOs to registered
    /// triggers, and polls one node's firmware message queue every 500 ms on a background task.
    /// </summary>
    internal class CANBus : IDisposable, ICANBus, ITimestampProvider
    {
        // -----------------------------------------------------------
        #region Private structres definitions

        // Emergency stuff
        // Device emergency status - object number and sub-indexes
        private const ushort EMERG_MSG_COUNT = 0x2003;       // Number of messages in emergency queue (1 byte)
        private const ushort EMERG_MSG_STRS_IDX = 0x2004;    // Start of emergency string array
        private const ushort EMERG_MSG_ENABLE = 0x2005;      // Emergency handling enabled flag (1 byte)
        private const ushort EMERG_MSG_SEVERITY_IDX = 0x2007;     // Emergency handling
        private const ushort EMERG_MSG_READ_IDX = 0x2008;    // Read in next emergency value
        private const ushort QD_EMERG_MSG = 0xff00;          // Index of the messages that are identified as firmware logs
        private const ushort QD_BOOT_LOADER_TYPE = 0x0ff8;  // String values that indicated a bootloader device type string

        private readonly ushort boardHandle;

        /// <summary>
        /// Pack = 1 with eight single-byte fields gives exactly 8 bytes, matching the data bytes of
        /// a CAN frame.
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

            public byte[] ToByteArray(uint startIdx, uint length)
            {
                // Clamps the request to the 8 data bytes, e.g. ToByteArray(6, 8) gives length 8 -
                // 6 = 2.
                startIdx = startIdx > 7 ? 7 : startIdx;
                var maxLength = 8 - startIdx;
                length = length > maxLength ? maxLength : length;

                var ptr = Marshal.AllocHGlobal((int)length);
                Marshal.StructureToPtr(this, ptr, true);
                var byteArray = new byte[length];
                Marshal.Copy(ptr, byteArray, 0, (int) length);
                return byteArray;
            }

            public byte[] ToByteArray()
            {
                return ToByteArray(0, 8);
            }
        }

        // Emergency queue handling structures - the node responds with an array of these
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct EmergencyStruct
        {
            /// <summary>
            /// Sequential, packed layout: 2 + 1 + 1 + 8 = 12 bytes, which ReadSDO uses as the
            /// maximum accepted reply length for an emergency entry.
            /// </summary>
            public ushort errorCode;
            public byte subIndex;
            public byte reserved;           // Added to make structure size 12 - to match the size used in the sequencer firmware E->P column mapping
            public EmergencyData data;   // Data bytes from PDO (up to 8)
        }

        /// <summary>This exception is called when an error reply was received from the Host Board</summary> 
        internal class CanBusException : Exception
        {
            /// <summary>The default constructor. This exception takes an error message.</summary> 
            /// <param name="message">The error message.</param> 
            public CanBusException(string message)
                : base(message)
            {
            }

        }

        // Emergency handling Structures
        internal struct EmergencyString
        {
            public string message;
            public emSeverity severity;     // see emergency.h for the canned values - e.g. DEBUG_MESSAGE 0
        }

        internal class ResultCode
        {
            public ResultCode(int number, string description)
            {
                Number = number;
                Description = description;
            }
            /// <summary>
            /// Stored as long so confirmation codes passed in as uint compare without sign
            /// problems. The constructor takes int, so listed codes cannot exceed int.MaxValue.
            /// </summary>
            public long Number { get; private set; }
            public string Description { get; private set; }
        }

        internal class ResultCodeList
        {
            public ResultCode[] list;

            public string GetDescription(long codeNumber)
            {
                foreach (var code in list)
                {
                    if (code.Number == codeNumber)
                    {
                        return code.Description;
                    }
                }

                // Unknown numbers get this placeholder text, never null. The search is linear and
                // the first match wins, so numbers in each list must stay unique.
                return "***Unrecognized code number***";
            }
        }

        internal class ErrorCodeList : ResultCodeList
        {
            /// <summary>
            /// Constructor filling in code numbers and their meaning, 
            /// see BRIRIREX documentation and the "Using the ... ChinaDrivers" sample.
            /// </summary>
            public ErrorCodeList()
            {
                // Order does not matter; lookup scans the whole array by number.
                list = new ResultCode[]
                {
                    new ResultCode(10, "SDO timeout"),
                    new ResultCode(9, "The Queue is empty"),
                    new ResultCode(8, "The USB device is busy"),
                    new ResultCode(7, "The USB device is initialized"),
                    new ResultCode(6, "The USB device was not initialized"),
                    new ResultCode(5, "Node was not found"),
                    new ResultCode(4, "Command was aborted by module"),
                    new ResultCode(3, "Invalid parameter"),
                    new ResultCode(2, "Cal error"),
                    new ResultCode(1, "Unspecified error in call"),
                    new ResultCode(0, "Call was successful"),
                    new ResultCode(-1, "Unspecified error in call"),
                    new ResultCode(-2, "Interface error"),
                    new ResultCode(-3, "Invalid Selection or length"),
                    new ResultCode(-4, "Request has been aborted"),
                    new ResultCode(-5, "Another thread is using this routine"),
                    new ResultCode(-6, "Queue is empty"),
                    new ResultCode(-7, "Invalid handle passed"),
                    new ResultCode(-8, "Device is disabled"),
                    new ResultCode(-27, "Device is not responding"),
                    new ResultCode(-28, "Invalid parameter value or null pointer"),
                    new ResultCode(-30, "Communication error"),
                    new ResultCode(-32, "Unsuitable version of firmware"),
                    new ResultCode(-34, "Node or device not found"),
                    new ResultCode(-35, "Previous resqust still processing"),
                    new ResultCode(-36, "Data has not been requested"),
                    new ResultCode(-37, "Device already in use"),
                    new ResultCode(-38, "Request has timed out"),
                    new ResultCode(-39, "No new message"),
                    new ResultCode(-40, "Data or request was not sent"),
                    new ResultCode(-41, "Indication has wrong transfer direction")
                };
            }
        }

        internal class ConfirmationCodeList : ResultCodeList
        {
            /// <summary>
            /// Constructor filling in code numbers and their meaning, 
            /// see BRIRIREX documentation and the "Using the ... ChinaDrivers" sample.
            /// </summary>
            public ConfirmationCodeList()
            {
                // Codes are SDO abort codes written without the leading zero nibble, e.g.
                // 0x5030000 equals 0x05030000.
                list = new ResultCode[]
                {
                    new ResultCode(0, "Normal"),
                    new ResultCode(0x5030000, "Toggle bit not alternated."),
                    new ResultCode(0x5040000, "SDO protocol timed out."),
                    new ResultCode(0x5040001, "Client/server command specified not valid or unknown."),
                    new ResultCode(0x5040002, "Invalid block size (block mode only)."),
                    new ResultCode(0x5040003, "Invalid sequence number (block mode only)."),
                    new ResultCode(0x5040004, "CRC error (block mode only)."),
                    new ResultCode(0x5040005, "Out of memory."),
                    new ResultCode(0x6010000, "Unsupported access to an object."),
                    new ResultCode(0x6010001, "Attempt to read a write-only object."),
                    new ResultCode(0x6010002, "Attempt to write a read-only object."),
                    new ResultCode(0x6020000, "Object does not exist in the object dictionary."),
                    new ResultCode(0x6040041, "Object cannot be mapped to the PDO."),
                    new ResultCode(0x6040042, "Length of objects mapped would exceed PDO length."),
                    new ResultCode(0x6040043, "General parameter incompatibility reason."),
                    new ResultCode(0x6040047, "General internal incompatibility in the device."),
                    new ResultCode(0x6060000, "Access failed due to a hardware error."),
                    new ResultCode(0x6070010, "Data type or length of service param does not match."),
                    new ResultCode(0x6070012, "Data type or length of service param too high."),
                    new ResultCode(0x6070013, "Data type or length of service param too low."),
                    new ResultCode(0x6090011, "Sub-index does not exist."),
                    new ResultCode(0x6090030, "Value range of parameter exceeded (only for write access)."),
                    new ResultCode(0x6090031, "Value of parameter written too high."),
                    new ResultCode(0x6090032, "Value of parameter written too low."),
                    new ResultCode(0x6090036, "Maximum value is less than minimum value."),
                    new ResultCode(0x60A0023, "Resource not available."),
                    new ResultCode(0x8000000, "General error."),
                    new ResultCode(0x8000020, "Data cannot be transferred or stored to the application."),
                    new ResultCode(0x8000021, "Data cannot be transferred or stored because of local control."),
                    new ResultCode(0x8000022, "Data cannot be transferred or stored because of device state."),
                    new ResultCode(0x8000023, "No object dictionary is present. May be due to dynamic generation failure or file error."),
                    new ResultCode(0x8000024, "No data available")
                };
            }
        }

        #endregion

        // -----------------------------------------------------------

        /// <summary>
        /// This code has two parts - a C++ part and a C# part. 
        /// The border between the two is the byte[] with no marshalling on it. 
        /// On the C# side we have all the .NET types; on the C++ side we have templated access to the byte buffers.
        /// </summary>
        /// <param name="queue_num"></param>
        /// <param name="canline"></param>
        private delegate void QD_EventDelegate(byte queue_num, byte canline);

        // -----------------------------------------------------------

        #region Entry point to the C++ library

        [DllImport("CanComm", EntryPoint = "QD_InitBoard")]
        private static extern short QD_InitBoard(ref ushort brdHndl, ushort brdType, ushort baseAddress, byte irqNumber, byte downLoad);

        [DllImport("CanComm", EntryPoint = "QD_ReleaseBoard")]
        private static extern void QD_ReleaseBoard(ushort brdHndl);

        [DllImport("CanComm", EntryPoint = "QD_WriteSDO")]
        private static extern short QD_WriteSDO(ushort brdHndl, int nodeNum, byte sdoNum,
                                                ushort index, ushort subidx, ushort length, IntPtr data, ref uint conf);

        [DllImport("CanComm", EntryPoint = "QD_ReadSDO")]
        private static extern short QD_ReadSDO(ushort brdHndl, int nodeNum, byte sdoNum,
                                               ushort index, ushort subidx, ref ushort length, IntPtr data, ref uint conf);

        [DllImport("CanComm", EntryPoint = "QD_ReadSDOEx")]
        private static extern short QD_ReadSDOEx(ushort brdHndl, int nodeNum, byte sdoNum,
            ushort index, ushort subidx, ref ushort length, IntPtr data, ref uint conf, out double timestamp);

        [DllImport("CanComm", EntryPoint = "QD_ReadPDOEx")]
        private static extern short QD_ReadPDOEx(ushort brdHndl, ref byte nodeNum, ref byte pdoNum, ref byte length, IntPtr data, ref double timestamp);

        [DllImport("CanComm", EntryPoint = "QD_SearchNode")]
        private static extern short QD_SearchNode(ushort brdHndl, byte nodeNum);

        [DllImport("CanComm", EntryPoint = "QD_TimeStamp")]
        private static extern double QD_TimeStamp();

        [DllImport("CanComm", EntryPoint = "QD_DefineCallbacks")]
        private static extern short QD_DefineCallbacks(ushort brdHndl, QD_EventDelegate rxPdoDel,
                                                       QD_EventDelegate emergencyDel, QD_EventDelegate netEventDel, QD_EventDelegate synchDel);

        [DllImport("CanComm", EntryPoint = "QD_SetOperational")]
        private static extern short QD_SetOperational(ushort brdHndl, byte node);

        [DllImport("CanComm", EntryPoint = "QD_SetPreOperational")]
        private static extern short QD_SetPreOperational(ushort brdHndl, byte node);

        [DllImport("CanComm", EntryPoint = "QD_GetEmergencyObj")]
        private static extern short QD_GetEmergencyObj(ushort brdHandl, ref byte node, ref ushort errValue, ref byte errRegister, IntPtr errData);

        #endregion

        // -----------------------------------------------------------

        protected CancellationToken ct;
        protected Task emergencyTask;
        protected CancellationTokenSource tokenSource;

        // The CAN bus library calls these functions when there is data available
        // the function pointers are released when the board handle is released
        private readonly QD_EventDelegate pdoCallback;
        private readonly QD_EventDelegate emergencyCallback;

        private readonly ConcurrentDictionary<PdoKey, IPdoTrigger> pdoTriggers;

        /// <summary>
        /// These fields hold the outcome of the most recent native call other than an SDO read.
        /// Every SDO write, and the PDO callback, overwrites them.
        /// </summary>
        private ushort bytesReceived;
        private uint confirmationCode;
        // error and exception handling
        private readonly ConfirmationCodeList confirmationList = new ConfirmationCodeList();
        private readonly ErrorCodeList errorList = new ErrorCodeList();
        private short returnCode;
        // Emergency stuff
        private Dictionary<int, EmergencyString> emergencyStringDict = new Dictionary<int, EmergencyString>();
        private object _sync = new object();
        private bool triggered;
        
        /// <summary>
        /// May stay null; LogError checks before use.
        /// </summary>
        private IInfoLogger _errorLog = null;
        public IInfoLogger ErrorLog
        {
            set { _errorLog = value; }
            get { return _errorLog; }
        }
        private IInfoLogger _debugLog=null;
        public IInfoLogger DebugLog
        {
            set { _debugLog = value;}
            get { return _debugLog;}
        }

        /// <summary>
        /// Opens the card, registers the PDO callback and starts the emergency poller, in that
        /// order. It throws CanBusException if the card cannot be opened.
        /// </summary>
        public CANBus()
        {
            boardHandle = 0;
            returnCode = 0;
            confirmationCode = 0;
            bytesReceived = 0;
            pdoTriggers = new ConcurrentDictionary<PdoKey, IPdoTrigger>();

            returnCode = 0;
            if (0 == boardHandle)
            {
                // The card fills boardHandle. Both a zero handle and a nonzero return count as
                // failure below.
                returnCode = QD_InitBoard(ref boardHandle, 0, 0, 0, 0);
            }

            if (boardHandle == 0 || 0 != returnCode)
            {
                // This throws, so a failed init aborts construction before callbacks are
                // registered or the poll task starts.
                ProcessException("Unable to initialize board handle.");
            }

            // The native library keeps only function pointers to these delegates, so they are held
            // in readonly fields for the object's lifetime. A delegate created inline at the call
            // would be collectable by the garbage collector while the card can still call it.
            pdoCallback = PDOHandler;
            emergencyCallback = EmergencyHandler;
            // emergencyCallback not going to be used anymore
            QD_DefineCallbacks(boardHandle, pdoCallback, null, null, null);

            // Create an event handling task for the emergency events
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            // LongRunning asks for a dedicated thread, since the loop lives as long as the object
            // and blocks up to 500 ms per pass.
            emergencyTask = new Task(ServiceEmergencies, tokenSource.Token, TaskCreationOptions.LongRunning);
            emergencyTask.Start();
        }

        /// <summary>
        /// Sets the loggers only after the base constructor has already started the poller, so
        /// messages logged before this point have no logger to go to.
        /// </summary>
        public CANBus(IInfoLogger errorLogger, IInfoLogger debugLogger=null)
            : this()
        {
            this.ErrorLog = errorLogger;
            this.DebugLog = debugLogger;
        }

        #region ICANBus interface implementation

        /// <summary>
        /// This function reads a structured data type from the specified object (sensor, pump, or controller card).
        /// </summary>
        /// <typeparam name="T">The structure type into which to put the data received from SDO</typeparam>  
        /// <param name="node">The node value</param>
        /// <param name="index">The index of the data</param>
        /// <param name="sub">The subindex of the data</param>
        /// <param name="dataReceived">The data received</param>
        /// <returns>The return code indicates a successful or unsuccessful call</returns>
        public short ReadSDO<T>(ushort node, ushort index, ushort sub, out T dataReceived, out double timestamp)
        {
            // Starting at IntPtr.Zero lets the finally block run even if AllocHGlobal throws,
            // since FreeHGlobal does nothing for a zero pointer.
            IntPtr bytes = IntPtr.Zero;
            dataReceived = default(T);

            short returnCode = 0;
            ushort bytesReceived = 0;
            uint confirmationCode = 0;

            try
            {
                // The zeroed 256-byte buffer is copied to unmanaged memory so that bytes the
                // device does not fill read as zero rather than leftover heap contents.
                byte[] buffer = new byte[256];

                // NOTE: memory that we have allocated here called bytes will need the hGlobal memory de-allocated too
                bytes = Marshal.AllocHGlobal(buffer.Length);
                Marshal.Copy(buffer, 0, bytes, buffer.Length);

                returnCode = QD_ReadSDOEx(boardHandle, node, 1, index, sub, ref bytesReceived, bytes, ref confirmationCode,
                                out timestamp);

                if (0 != returnCode)
                {
                    // ProcessException always throws, so a nonzero code reaches the caller as a
                    // CanBusException, never as the return value. The finally block still frees
                    // the buffer.
                    ProcessException("QD_ReadSDO failed with " + DescribeReturnCode(returnCode, confirmationCode) + ", " +
                                     Describe(node, index, sub));
                }
                else if (Marshal.SizeOf(dataReceived) < bytesReceived)
                {
                    ProcessException("QD_ReadSDO failed. Received data length greater than expected, " + Describe(node, index, sub));
                }
                else
                {
                    // If the read is successfull then the structure type is filled in with
                    // the data read from the respective node and object
                    // here we can marshal the data as a structured type.
                    dataReceived = (T)Marshal.PtrToStructure(bytes, dataReceived.GetType());
                }
            }
            finally
            {
                Marshal.FreeHGlobal(bytes);
            }

            return returnCode;
        }
        /// <summary>
        /// This function reads a null terminated string from the specified object (sensor, pump, or controller card).
        /// </summary>
        /// <param name="node">The node value</param>
        /// <param name="index">The index of the data</param>
        /// <param name="sub">The subindex of the data</param>
        /// <param name="str">The data received</param>
        /// <returns>The return code indicates a successful or unsuccessful call</returns>
        public short ReadSDO(ushort node, ushort index, ushort sub, out string str, out double timestamp)
        {
            IntPtr bytes = IntPtr.Zero;
            str = "";

            short returnCode = 0;
            ushort bytesReceived = 0;
            uint confirmationCode = 0;

            try
            {
                byte[] buffer = new byte[256];

                // NOTE: memory that we have allocated here called bytes will need the hGlobal memory de-allocated too
                bytes = Marshal.AllocHGlobal(buffer.Length);
                Marshal.Copy(buffer, 0, bytes, buffer.Length);

                returnCode = QD_ReadSDOEx(boardHandle, node, 1, index, sub, ref bytesReceived, bytes, ref confirmationCode,
                                out timestamp);

                if (0 != returnCode)
                {
                    ProcessException("QD_ReadSDO failed with " + DescribeReturnCode(returnCode, confirmationCode) + ", " +
                                     Describe(node, index, sub));
                }
                else
                {
                    // If the read is successful then str is filled in with
                    // the data read from the respective node and object
                    str = Marshal.PtrToStringAnsi(bytes);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(bytes);
            }

            return returnCode;
        }

        /// <summary>
        /// This function writes a structured data type to the specified object (sensor, pump, or controller card).
        /// </summary>
        /// <typeparam name="T">The type of the value</typeparam>
        /// <param name="node">The node value</param>
        /// <param name="index">The index of the data</param>
        /// <param name="sub">The subindex of the data</param>
        /// <param name="arg">The data used in the writing process</param>
        /// <returns>The return code indicates a successful or unsuccessful call</returns>
        public short WriteSDO<T>(ushort node, ushort index, ushort sub, T arg)
        {
            IntPtr bytes = IntPtr.Zero;

            // The write length is the marshalled size of arg, e.g. 2 for a ushort and 12 for
            // EmergencyStruct.
            bytesReceived = (ushort)Marshal.SizeOf(arg);

            returnCode = 0;

            try
            {
                bytes = Marshal.AllocHGlobal(bytesReceived);

                // Get the pointer to structured
                Marshal.StructureToPtr(arg, bytes, true);

                returnCode = QD_WriteSDO(boardHandle, node, 1, index, sub, bytesReceived, bytes, ref confirmationCode);

                if (0 != returnCode)
                {
                    ProcessException("QD_WriteSDO failed with " + DescribeReturnCode(returnCode, confirmationCode) + ", " +
                                     Describe(node, index, sub));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(bytes);
            }

            return returnCode;
        }
        /// <summary>
        /// Function to set Operational Mode
        /// </summary>
        /// <param name="node">The node value</param>
        /// <returns>The return code indicates a successful or unsuccessful call</returns>
        public short SetOperational(byte node)
        {
            // Unlike the SDO calls, this returns the raw library code and never throws.
            returnCode = QD_SetOperational(boardHandle, node);

            return returnCode;
        }

        /// <summary>
        /// Function to set Pre-Operational Mode
        /// </summary>
        /// <param name="node">The node value</param>
        /// <returns>The return code indicates a successful or unsuccessful call</returns>
        public short SetPreOperational(byte node)
        {
            returnCode = QD_SetPreOperational(boardHandle, node);

            return returnCode;
        }

        /// <summary>
        /// This function checks to see if the specified node is a valid node attached to the CAN bus.
        /// </summary>
        /// <param name="theNode">The node value of the object</param>
        /// <returns>The return code indicates a successful or unsuccessful call</returns>
        public bool CheckNode(byte theNode)
        {
            returnCode = QD_SearchNode(boardHandle, theNode);

            // Only code 0 counts as found. Any other code, including errors, gives false.
            return (0 == returnCode);
        }
        /// <summary>
        /// This function gets the current timestamp. Note: this timestamp is relative to the Host Controller Card, not the computer
        /// </summary>
        /// <returns>A double representing the Host Card's timestamp is returned</returns>
        public double GetTime()
        {
            return QD_TimeStamp();
        }
        // PDO
        /// <summary>
        /// This function registers the node to node number and index with the trigger class that triggers the messages and TriggerPdos thru TriggerPdos class
        /// </summary>
        public void AddPdoTrigger(PdoKey key, IPdoTrigger triggeredItem)
        {
            LogDebugInfo("Pdo Trigger Added: " + key);
            // The indexer replaces any trigger already registered for the same key, so each key
            // has at most one listener.
            pdoTriggers[key] = triggeredItem;
        }

        /// <summary>
        /// Clears all Trigger
        /// </summary>
        public void ClearTriggers()
        {
            pdoTriggers.Clear();
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Sets the event callback routines to null and releases the board handle, freeing memory
        /// </summary>
        public void Dispose()
        {
            // The order matters: stop the poller and listeners, then detach callbacks, then
            // release the handle.
            tokenSource.Cancel();
            ClearTriggers();

            // This releases references to our delegates for triggered events
            QD_DefineCallbacks(boardHandle, null, null, null, null);
            QD_ReleaseBoard(boardHandle);
        }
        #endregion

        public string GetTimeStr()
        {
            return QD_TimeStamp().ToString();
        }

        #region Callback routines for events

        private void EmergencyHandler(byte queNum, byte canLine)
        {
            byte node = 0;

            ushort errValue = 0;
            byte errRegister = 0;
            IntPtr errData = IntPtr.Zero;

            returnCode = 0;

            if (0 != boardHandle)
            {
                errData = Marshal.AllocHGlobal(8);

                try
                {
                    returnCode = QD_GetEmergencyObj(boardHandle, ref node, ref errValue, ref errRegister, errData);

                    if (returnCode == 0 && node == 28)
                    {
                        // quickly set a flag that we have received an emergency message on the right node id
                        lock (_sync)
                        {
                            triggered = true;
                        }
                    }

                }
                catch (CanBusException ex)
                {
                    LogError("CAN error: " + ex.Message);
                }
                catch (Exception exc)
                {
                    LogError("General Error: " + exc.Message);
                }
                finally
                {
                    Marshal.FreeHGlobal(errData);
                }
            }
        }

        void ServiceEmergencies()
        {
            // Checked once before entering the loop. The loop then re-checks the token on every
            // pass.
            ct.ThrowIfCancellationRequested();
            WaitHandle cancelWaitHandle = ct.WaitHandle;  // from token supplied from task creator. 

            try
            {
                while (true)
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    FlushEmergencyQueue(28);

                    // Waiting on the token's handle instead of sleeping lets Dispose end the wait
                    // at once rather than after the full 500 ms.
                    cancelWaitHandle.WaitOne(500);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Collects all queued entries first and logs them afterwards, so the SDO reads run back to
        /// back.
        /// </summary>
        private void FlushEmergencyQueue(ushort nodeNo)
        {
            byte msgCount;

            List<EmergencyStruct> msgs = new List<EmergencyStruct>();

            if (0 != boardHandle)
            {
                try
                {
                    bool done = false;
                    // Each pass re-reads the queue count and takes one entry, until the count
                    // reads zero. Any failed read throws, which ends the loop. Entries already
                    // collected are still logged below.
                    while (!done)
                    {
                        double ts;
                        // The count is read into a byte, so a reply longer than 1 byte fails the
                        // size check and ends the flush.
                        ReadSDO(nodeNo, EMERG_MSG_COUNT, 0, out msgCount, out ts);  // dont care about the return code or the timestamp
                        if(msgCount==0)
                        {
                            break;
                        }
                        EmergencyStruct currentMessage = new EmergencyStruct();
                        ReadSDO(nodeNo, EMERG_MSG_READ_IDX, 0, out currentMessage, out ts);  // dont care about the return code or the timestamp
                        msgs.Add(currentMessage);
                    }
                }
                catch (Exception)
                {
                    
                }
            }
            // Log the messages here
            foreach (var msg in msgs)
            {
                EmergencyString estr;
                // Convert text into wordy strings
                GetEmergencyMessageString(msg, nodeNo, out estr);
                // The severity prints as its enum member name, followed by the message text.
                LogError(string.Format("{0:G} - {1:G}", estr.severity, estr.message));
            }
        }

        private bool GetEmergencyMessageString(EmergencyStruct msg, ushort node, out EmergencyString emergencyString)
        {
            // Format for an emergency message
            int key = node * 0x100 + msg.subIndex; // use index into sdo as string 0x2004hh

            if (!emergencyStringDict.ContainsKey(key))
            {
                try
                {
                    string textMsg;
                    double timestamp;
                    ReadSDO(node, EMERG_MSG_STRS_IDX, (ushort)msg.subIndex, out textMsg, out timestamp);  // dont care about the return code or the timestamp
                    emergencyString.message = textMsg;

                    long sev;
                    // Severity is read into an 8-byte long. A shorter reply from the device fits,
                    // with the upper bytes zero.
                    ReadSDO<long>(node, EMERG_MSG_SEVERITY_IDX, (ushort)msg.subIndex, out sev, out timestamp); 

                    // Values 0 and 1, and any value not listed (including negatives and values
                    // above 5), map to INFO.
                    switch (sev)
                    {
                        case 0:
                        case 1:
                        default:
                            emergencyString.severity = emSeverity.INFO_MESSAGE; // INFO or DEBUG
                            break;
                        case 2:
                        case 3:
                            emergencyString.severity = emSeverity.WARNING_MESSAGE; // WARNING
                            break;
                        case 4:
                        case 5:
                            emergencyString.severity = emSeverity.ERROR_MESSAGE; // ERROR
                            break;
                    }
                }
                catch (Exception)
                {
                    emergencyString = new EmergencyString();
                    return false;
                }
                emergencyStringDict[key] = emergencyString;
            }
            emergencyString = emergencyStringDict[key];

            FormatEmergMsg(node, msg, ref emergencyString);

            return true;
        }

        private bool FormatEmergMsg(ushort node, EmergencyStruct emergency, ref EmergencyString emString)
        {
            int idx = emString.message.IndexOf("%");
            if (idx == -1)
            {
                // Literal text only message
                emString.message = string.Format("Node {0:D} message: {1:G}",node,emString.message);
                return true;
            }

            //  Nodes can send inherently meaningless messages. To make them intelligible, we can replace the text.
            // Apply the formatting received from the sdo read to substitutd format strings on the host
            string fmt = emString.message.Substring(idx + 1, Math.Min(emString.message.Length - idx - 1, emString.message.IndexOf("%l", idx) == idx ? 2 : 1));

            string toReplace;
            if (fmt == "u")
            {
                emString.message = emString.message.Insert(idx, string.Format("{0:D}", BitConverter.ToUInt16(emergency.data.ToByteArray(), 0)));
                idx = emString.message.IndexOf("%", emString.message.IndexOf("%", idx) + 1);
                emString.message = emString.message.Insert(idx, string.Format("{0:D}", BitConverter.ToUInt16(emergency.data.ToByteArray(), 2)));
                toReplace = "%u";
                emString.message = emString.message.Replace(toReplace, "");
            }
            else if (fmt == "d")
            {
                emString.message = emString.message.Insert(idx, string.Format("{0:D}", BitConverter.ToInt16(emergency.data.ToByteArray(), 0)));
                idx = emString.message.IndexOf("%", emString.message.IndexOf("%", idx) + 1);
                emString.message = emString.message.Insert(idx, string.Format("{0:D}", BitConverter.ToInt16(emergency.data.ToByteArray(), 2)));
                toReplace = "%d";
                emString.message = emString.message.Replace(toReplace, "");
            }
            else if (fmt == "x")
            {
                emString.message = emString.message.Insert(idx, string.Format("{0:X}", BitConverter.ToUInt16(emergency.data.ToByteArray(), 0)));
                idx = emString.message.IndexOf("%", emString.message.IndexOf("%", idx) + 1);
                emString.message = emString.message.Insert(idx, string.Format("{0:X}", BitConverter.ToUInt16(emergency.data.ToByteArray(), 2)));
                toReplace = "%x";
                emString.message = emString.message.Replace(toReplace, "");
            }
            else if (fmt == "ld")
            {
                emString.message = emString.message.Insert(idx, string.Format("{0:D}", BitConverter.ToUInt32(emergency.data.ToByteArray(), 0)));
                toReplace = "%ld";
                emString.message = emString.message.Replace(toReplace, "");
            }
            else if (fmt == "lu")
            {
                emString.message = emString.message.Insert(idx, string.Format("{0:D}", BitConverter.ToUInt32(emergency.data.ToByteArray(), 0)));
                toReplace = "%lu";
                emString.message = emString.message.Replace(toReplace, "");
            }
            else if (fmt == "lx")
            {
                emString.message = emString.message.Insert(idx, string.Format("{0:X}", BitConverter.ToUInt32(emergency.data.ToByteArray(), 0)));
                toReplace = "%lx";
                emString.message = emString.message.Replace(toReplace, "");
            }
            else if (fmt == "f")
            {
                emString.message = emString.message.Insert(idx, string.Format("{0:F}", BitConverter.ToSingle(emergency.data.ToByteArray(), 0)));
                toReplace = "%f";
                emString.message = emString.message.Replace(toReplace, "");
            }
            else if (fmt == "g")
            {
                emString.message = emString.message.Insert(idx, string.Format("{0:F}", BitConverter.ToSingle(emergency.data.ToByteArray(), 0)));
                toReplace = "%g";
                emString.message = emString.message.Replace(toReplace, "");
            }
            else if (fmt == "e")
            {
                emString.message = emString.message.Insert(idx, string.Format("{0:E}", BitConverter.ToSingle(emergency.data.ToByteArray(), 0)));
                toReplace = "%e";
                emString.message = emString.message.Replace(toReplace, "");
            }
            emString.message = string.Format("Log message from node {0:D}: {1:G}", node, emString.message);
            return true;
        }

        /// <summary>
        /// Called from the native library's thread when PDO data arrives. Exceptions are logged
        /// here rather than propagated into native code.
        /// </summary>
        private void PDOHandler(byte queNum, byte canLine)
        {
            byte node = 0;
            byte pdoNum = 0;
            byte length = 0;
            IntPtr data = IntPtr.Zero;
            double timestamp = 0.0;

            returnCode = 0;
            if (0 != boardHandle)
            {
                try
                {
                    data = Marshal.AllocHGlobal(256);
                    // Drains every pending PDO in one callback. It stops at the first nonzero
                    // return code, which is why returnCode is reset to 0 just before.
                    while (0 == returnCode)
                    {
                        returnCode = QD_ReadPDOEx(boardHandle, ref node, ref pdoNum, ref length, data, ref timestamp);
                        
                        if (0 == returnCode)
                        {
                            PdoKey key = new PdoKey(node, pdoNum);

                            // PDOs whose node and PDO number have no registered trigger are still
                            // read from the queue, then dropped.
                            if(pdoTriggers.ContainsKey(key))
                            {
                                // A fresh array per PDO lets a listener keep the payload. The
                                // unmanaged buffer is reused for the next read. length is a byte,
                                // so at most 255 bytes, which always fits the 256-byte buffer.
                                byte[] buffer = new byte[length];
                                Marshal.Copy(data, buffer, 0, length);

                                LogDebugInfo("PDO " + key + " received with payload " + Convert.ToBase64String(buffer));

                                pdoTriggers[key].PushData(timestamp, buffer);
                            }
                        }
                    }
                }
                catch (CanBusException ex)
                {
                    LogError("CAN error: " + ex.Message);
                }
                catch (Exception exc)
                {
                    LogError("General Error: " + exc.Message);
                }
                finally
                {
                    Marshal.FreeHGlobal(data);
                }
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Returns a human friendly error msg from the return code or confirmation code.
        /// </summary>
        /// <param name="returnCode">The return code value</param>
        /// <param name="confirmationCode">The confirmation code value</param>
        /// <returns>String introspectively describing the return code</returns>
        private string DescribeReturnCode(int returnCode, uint confirmationCode = 0)
        {
            // For example, -38 gives "return code=-38 (Request has timed out), ".
            StringBuilder errorMessage = new StringBuilder("return code=");
            errorMessage.Append(returnCode);
            errorMessage.Append(" (");
            errorMessage.Append(errorList.GetDescription(returnCode));
            errorMessage.Append("), ");

            // error code 4 has extra info in the confirmationCode
            if (returnCode == 4)
            {
                errorMessage.Append(", conf code=");
                errorMessage.Append("0x");
                errorMessage.Append(confirmationCode.ToString("X8"));

                if (confirmationCode != 0)
                {
                    errorMessage.Append(" (");
                    errorMessage.Append(confirmationList.GetDescription(confirmationCode));
                    errorMessage.Append(")");
                }
            }

            return errorMessage.ToString();
        }

        /// <summary>
        /// Writes a message to the error log return an error message for an error with a node.
        /// </summary>
        /// <param name="errorMessage">A string representing an error message.</param>
        /// <param name="node">The node value that is having an error.</param>
        /// <param name="returnCode">The return code of the node having an error.</param>
        /// <returns>An error message describing the error of a node, and its return code.</returns>
        private string Describe(string errorMessage, byte node, int returnCode)
        {
            StringBuilder emsg = new StringBuilder();
            emsg.Append(errorMessage);
            emsg.Append(": node=");
            emsg.Append(node);
            emsg.Append(", ");
            emsg.Append(DescribeReturnCode(returnCode));
            return emsg.ToString();
        }

        /// <summary>
        /// Writes a message to the error log return an error message for an error with a node.
        /// </summary>
        /// <param name="node">The node value that is having an error.</param>
        /// <param name="index">The index of the node we are using.</param>
        /// <param name="subIndex">The subIndex of the node we are using.</param>
        /// <returns>An error message describing the error of a node, and its return code.</returns>
        private string Describe(ushort node, ushort index, ushort subIndex)
        {
            // For example, node 28, index 0x2004, sub 10 gives "node=28, idx=0x2004.A". The index
            // is padded to 4 hex digits, the sub-index is not.
            StringBuilder errorMessage = new StringBuilder("node=");
            errorMessage.Append(node);
            errorMessage.Append(", idx=0x");
            errorMessage.Append(index.ToString("X4"));
            errorMessage.Append(".");
            errorMessage.Append(subIndex.ToString("X"));
            return errorMessage.ToString();
        }

        /// <summary>
        /// Writes a message to the error log return an error message for an error with a node.
        /// </summary>
        /// <param name="node">The node value that is having an error.</param>
        /// <param name="index">The index of the node we are using.</param>
        /// <param name="subIndex">The subIndex of the node we are using.</param>
        /// <param name="returnCode">The return code of the node having an error.</param>
        /// <returns>An error message describing the error of a node, and its return code.</returns>
        private string Describe(ushort node, ushort index, ushort subIndex, int returnCode)
        {
            return Describe(node, index, subIndex) + ", " + DescribeReturnCode(returnCode);
        }

        /// <summary>
        /// Writes a message to the error log return an error message for an error with a node.
        /// </summary>
        /// <param name="errorMessage">A string representing an error message.</param>
        /// <param name="value">The value we are having an error with.</param>
        /// <param name="node">The node value that is having an error.</param>
        /// <param name="index">The index of the node we are using.</param>
        /// <param name="subIndex">The subIndex of the node we are using.</param>
        /// <param name="returnCode">The return code of the node having an error.</param>
        /// <returns>An error message describing the error of a node, and its return code.</returns>
        private string Describe(string errorMessage, object value, byte node, ushort index, ushort subIndex, int returnCode, uint confirmationCode = 0)
        {
            StringBuilder emsg = new StringBuilder();
            emsg.Append(errorMessage);
            emsg.Append(" ");
            emsg.Append(value.GetType().FullName);
            emsg.Append(" ");
            emsg.Append(Describe(node, index, subIndex));
            emsg.Append(", ");
            emsg.Append(DescribeReturnCode(returnCode, confirmationCode));
            return emsg.ToString();
        }

        /// <summary>
        /// Recreate exception with more information.
        /// </summary>
        private void ProcessException(string message, byte node, int returnCode)
        {
            ProcessException(Describe(message, node, returnCode));
        }

        /// <summary>
        /// Throw exception.
        /// </summary>
        private void ProcessException(string message)
        {
            // Always throws; callers rely on this to skip their success path.
            throw new CanBusException(message);
        }

        /// <summary>
        /// Throws an exception if a node has been passed the wrong number of bytes.
        /// </summary>
        /// <param name="function">A string representing the function the node belongs to.</param>
        /// <param name="bytesExpected">An int representing the number of bytes expected.</param>
        /// <param name="bytesReceived">An ushort representing the number of bytes received.</param>
        /// <param name="node">A byte representing the node value.</param>
        /// <param name="index">A ushort representing the index value of the CAN bus.</param>
        /// <param name="subIndex">A ushort representing the subIndex value of the CAN bus.</param>
        private void ProcessWrongNumberOfBytesReceived(string function, int bytesExpected, ushort bytesReceived, byte node, ushort index, ushort subIndex)
        {
            StringBuilder emsg = new StringBuilder(function);
            emsg.Append(": wrong number of bytes (expected=");
            emsg.Append(bytesExpected);
            emsg.Append(", received=");
            emsg.Append(bytesReceived);
            emsg.Append("), ");
            emsg.Append(Describe(node, index, subIndex));
            ProcessException(emsg.ToString());
        }


        // helpers to simply write a line to the log
        private void LogError(string errorMessage)
        {
            // Both loggers are optional; with none set, messages are dropped silently.
            if (ErrorLog != null)
                ErrorLog.LogData(errorMessage);
        }

        private void LogDebugInfo(string debugMessage)
        {
            if (DebugLog != null)
                DebugLog.LogData(debugMessage);
        }

        #endregion
    }
}
