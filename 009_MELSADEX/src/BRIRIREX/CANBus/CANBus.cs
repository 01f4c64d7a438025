/*
 * Wraps a native CAN board library through P/Invoke. The constructor opens the board and registers
 * a receive callback, the SDO reads and writes pass values through unmanaged buffers, and Dispose
 * unregisters the callback and releases the board. Received PDOs arrive on the native callback,
 * which drains the board's queue and hands each payload to the IPdoTrigger registered in a
 * concurrent dictionary under that PDO's node and number. Native failures become CanBusException
 * messages built from the two code tables. The returnCode, confirmationCode and bytesReceived
 * fields are shared, and each SDO call or node check overwrites them.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.Concurrent;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.CANBus.Interfaces;

namespace BRIRIREX.CANBus
{
    /// <summary>
    /// Key for the PDO trigger dictionary. As a struct with no Equals override it uses
    /// field-by-field value equality, so two keys built from the same node and PDO number find the
    /// same trigger.
    /// </summary>
    public struct PdoKey
    {
        private int _node;
        private int _pdoNum;

        public PdoKey (int node, int pdoNum)
        {
            _node = node;
            _pdoNum = pdoNum;
        }

        /// <summary>
        /// Declared without override, so it runs when called on a PdoKey-typed value, as the log
        /// calls here do. Example: node 3, PDO 1 gives "Node: 3 Num: 1".
        /// </summary>
        public string ToString()
        {
            return "Node: " + _node.ToString() + " Num: " + _pdoNum.ToString();
        }
    }

    /// <summary>
    /// Holds one board handle for its whole lifetime: construct it once, register triggers, and
    /// call Dispose to release the board.
    /// </summary>
    class CANBus : IDisposable, ICANBus
    {
        #region DLL Importing
        //This routine establishes communication with CANBUS PCI card.
        //Consider these are same as passing handle using ByVal(default). (byte[] can be sent as IntPtr)
        [DllImport("CANComm")]
        private static extern short QD_InitBoard(ref UInt16 brdHndl, UInt16 brdType, UInt16 baseAddress, byte irqNumber, byte downLoad);
        //Deinitilization of card.
        [DllImport("CanComm")]
        private static extern void QD_ReleaseBoard(UInt16 brdHndl);
        //Write data to object. (up to 4 bytes)
        [DllImport("CanComm")]
        private static extern short QD_WriteSDO(UInt16 brdHndl, int nodeNum, byte sdoNum, UInt16 index, UInt16 subidx, UInt16 length, IntPtr data, ref UInt32 conf);
        //Read data from object that length is below 4 bytes. 
        [DllImport("CanComm")]
        private static extern short QD_ReadSDO(UInt16 brdHndl, int nodeNum, byte sdoNum, UInt16 index, UInt16 subidx, ref UInt16 length, IntPtr data, ref UInt32 conf);

        /// <summary>
        /// Timestamped form of the SDO read. Both ReadSDO overloads use it, always with SDO number
        /// 1.
        /// </summary>
        [DllImport("CanComm")]
        private static extern short QD_ReadSDOEx(UInt16 brdHndl, int nodeNum, byte sdoNum, UInt16 index, UInt16 subidx, ref UInt16 length, IntPtr data, ref UInt32 conf, out double timestamp);

        //Read PDO data from queue.
        [DllImport("CanComm")]
        private static extern short QD_ReadPDOEx(UInt16 brdHndl, ref byte nodeNum, ref byte pdoNum, ref byte length, IntPtr data, ref double timestamp);

        //Check the node if it is exist on bus.
        [DllImport("CanComm")]
        private static extern short QD_SearchNode(UInt16 brdHndl, byte nodeNum);

        //Timestamp routine that does not context usermode/kernelmode switch. Must call this in case of that long time dont need to call these routines.
        [DllImport("CanComm")]
        private static extern double QD_TimeStamp();

        //Define callback routines.
        [DllImport("CanComm")]
        private static extern short QD_DefineCallbacks(UInt16 brdHndl, QD_EventDelegate rxPdoDel, QD_EventDelegate emergencyDel, QD_EventDelegate netEventDel, QD_EventDelegate synchDel);

        //Callback Function prototype.
        private delegate void QD_EventDelegate(byte queue_num, byte canline);

        #endregion

        #region Exception handling 

        /// <summary>
        /// Thrown by ProcessException for every native failure detected in the SDO methods and the
        /// constructor. PDOHandler catches it and logs it instead.
        /// </summary>
        internal class CanBusException : Exception
        {
            public CanBusException(string message) : base(message) { }
        }

        internal class ResultCode
        {
            public ResultCode(int number, string description)
            {
                Number = number;
                Description = description;
            }

            /// <summary>
            /// Stored as long so one type can hold both the small signed return codes and the
            /// 32-bit confirmation codes that GetDescription receives as uint.
            /// </summary>
            public long Number { get; private set; }
            public string Description { get; private set; }
        }

        internal class ResultCodeList
        {
            public ResultCode[] list;

            /// <summary>
            /// Scans the table in order and returns the first match. A code missing from the table
            /// yields the placeholder text rather than null or an exception.
            /// </summary>
            public string GetDescription(long codeNumber)
            {
                foreach (var code in list)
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
        /// Return codes of the native calls. Both positive and negative values appear, and 1 and -1
        /// share the same description.
        /// </summary>
        internal class ErrorCodeList : ResultCodeList
        {
            public ErrorCodeList()
            {
                list = new ResultCode[]
                {
                    new ResultCode(0x0000A, "SDO timeout"),
                    new ResultCode(0x00009, "The Queue is empty"),
                    new ResultCode(0x00008, "The USB device is busy"),
                    new ResultCode(0x00007, "The USB device is initialized"),
                    new ResultCode(0x00006, "The USB device was not initialized"),
                    new ResultCode(0x00005, "Node was not found"),
                    new ResultCode(0x00004, "Command was aborted by module"),
                    new ResultCode(0x00003, "Invalid parameter"),
                    new ResultCode(0x00002, "Cal error"),
                    new ResultCode(0x00001, "Unspecified error in call"),
                    new ResultCode(0x0000000, "Call was successful"),
                    new ResultCode(-0x0000001, "Unspecified error in call"),
                    new ResultCode(-0x0000002, "Interface error"),
                    new ResultCode(-0x0000003, "Invalid Selection or length"),
                    new ResultCode(-0x0000004, "Request has been aborted"),
                    new ResultCode(-0x0000005, "Another thread is using this routine"),
                    new ResultCode(-0x0000006, "Queue is empty"),
                    new ResultCode(-0x0000007, "Invalid handle passed"),
                    new ResultCode(-0x0000008, "Device is disabled"),
                    new ResultCode(-0x000001B, "Device is not responding"),
                    new ResultCode(-0x000001C, "Invalid parameter value or null pointer"),
                    new ResultCode(-0x000001E, "Communication error"),
                    new ResultCode(-0x0000020, "Unsuitable version of firmware"),
                    new ResultCode(-0x0000022, "Node or device not found"),
                    new ResultCode(-0x0000023, "Previous resqust still processing"),
                    new ResultCode(-0x0000024, "Data has not been requested"),
                    new ResultCode(-0x0000025, "Device already in use"),
                    new ResultCode(-0x0000026, "Request has timed out"),
                    new ResultCode(-0x0000027, "No new message"),
                    new ResultCode(-0x0000028, "Data or request was not sent"),
                    new ResultCode(-0x0000029, "Indication has wrong transfer direction"),
                };
            }
        }

        /// <summary>
        /// SDO abort codes, looked up only when the return code is 4.
        /// </summary>
        internal class ConfirmationCodeList : ResultCodeList
        {
            public ConfirmationCodeList()
            {
                list = new ResultCode[]
                {
                    new ResultCode(0x00000000, "Normal"),
                    new ResultCode(0x05030000, "Toggle bit not alternated."),
                    new ResultCode(0x05040000, "SDO protocol timed out."),
                    new ResultCode(0x05040001, "Client/server command specified not valid or unknown."),
                    new ResultCode(0x05040002, "Invalid block size (block mode only)."),
                    new ResultCode(0x05040003, "Invalid sequence number (block mode only)."),
                    new ResultCode(0x05040004, "CRC error (block mode only)."),
                    new ResultCode(0x05040005, "Out of memory."),
                    new ResultCode(0x06010000, "Unsupported access to an object."),
                    new ResultCode(0x06010001, "Attempt to read a write-only object."),
                    new ResultCode(0x06010002, "Attempt to write a read-only object."),
                    new ResultCode(0x06020000, "Object does not exist in the object dictionary."),
                    new ResultCode(0x06040041, "Object cannot be mapped to the PDO."),
                    new ResultCode(0x06040042, "Length of objects mapped would exceed PDO length."),
                    new ResultCode(0x06040043, "General parameter incompatibility reason."),
                    new ResultCode(0x06040047, "General internal incompatibility in the device."),
                    new ResultCode(0x06060000, "Access failed due to a hardware error."),
                    new ResultCode(0x06070010, "Data type or length of service param does not match."),
                    new ResultCode(0x06070012, "Data type or length of service param too high."),
                    new ResultCode(0x06070013, "Data type or length of service param too low."),
                    new ResultCode(0x06090011, "Sub-index does not exist."),
                    new ResultCode(0x06090030, "Value range of parameter exceeded (only for write access)."),
                    new ResultCode(0x06090031, "Value of parameter written too high."),
                    new ResultCode(0x06090032, "Value of parameter written too low."),
                    new ResultCode(0x06090036, "Maximum value is less than minimum value."),
                    new ResultCode(0x060A0023, "Resource not available."),
                    new ResultCode(0x08000000, "General error."),
                    new ResultCode(0x08000020, "Data cannot be transferred or stored to the application."),
                    new ResultCode(0x08000021, "Data cannot be transferred or stored because of local control."),
                    new ResultCode(0x08000022, "Data cannot be transferred or stored because of device state."),
                    new ResultCode(0x08000023, "No object dictionary is present. May be due to dynamic generation failure or file error."),
                    new ResultCode(0x08000024, "No data available")
                };
            }

        }
        #endregion

        #region Fields and Reflection Helpers
        /// <summary>
        /// One instance of each table, shared by every message that DescribeReturnCode builds.
        /// </summary>
        private readonly ErrorCodeList errorList = new ErrorCodeList();
        private readonly ConfirmationCodeList confirmationList = new ConfirmationCodeList();
        /// <summary>
        /// QD_InitBoard sets it in the constructor, and every later native call receives it. A
        /// value of zero after init counts as failure.
        /// </summary>
        readonly ushort boardHandle;
        /// <summary>
        /// Results of the most recent native call. The SDO and node check methods write them; the
        /// PDO callback keeps its own local return code.
        /// </summary>
        short returnCode;
        /// <summary>
        /// Filled by the native SDO calls. DescribeReturnCode shows it only for return code 4.
        /// </summary>
        uint confirmationCode;
        /// <summary>
        /// Passed by ref as the length argument. WriteSDO sets it to the value's size before
        /// writing, and ReadSDO compares it with the target type's size after reading.
        /// </summary>
        UInt16 bytesReceived;
        /// <summary>
        /// Kept in a field so the delegate handed to the native library stays reachable. A delegate
        /// referenced only from native code can be garbage-collected while the library still calls
        /// it.
        /// </summary>
        QD_EventDelegate pdoCallback;
        /// <summary>
        /// Concurrent because the native callback may read it while other code adds or clears
        /// triggers.
        /// </summary>
        readonly ConcurrentDictionary<PdoKey, IPdoTrigger> pdoTriggers;
        private IInfoLogger errorLog;
        private IInfoLogger debugLog;

        /// <summary>
        /// Both loggers are optional. LogError and LogDebugInfo skip a logger that is null.
        /// </summary>
        public IInfoLogger ErrorLog { get => errorLog; set => errorLog = value; }
        public IInfoLogger DebugLog { get => debugLog; set => debugLog = value; }
        #endregion

        /// <summary>
        /// Opens the board as soon as the object is built, with no separate open call. If init
        /// fails, construction throws before any callback is registered.
        /// </summary>
        public CANBus ()
        {
            //Initalization of connection to device.
            boardHandle = 0;
            returnCode = 0;
            confirmationCode = 0;
            bytesReceived = 0;
            // Created before the board is opened, so the callback registered below always finds a
            // dictionary.
            pdoTriggers = new ConcurrentDictionary<PdoKey, IPdoTrigger>();
            
            returnCode = 0;
            if ( 0 == boardHandle)
            {
                // The call writes the handle into boardHandle. A nonzero result, or a handle still
                // zero afterwards, is treated as failure below.
                returnCode = CANBus.QD_InitBoard(ref boardHandle, 0, 0, 0, 0); //No upload and download.
            }

            if (boardHandle == 0 || 0 != returnCode)
            {
                ProcessException("Unable to initialize board handle.");
            }

            // Set up the callback for received PDOs
            pdoCallback = new QD_EventDelegate(PDOHandler);
            // Only the received-PDO slot gets a handler; the other three event slots are passed
            // null.
            QD_DefineCallbacks(boardHandle, pdoCallback, null, null, null);
        }

        /// <summary>
        /// Clears the triggers first, so nothing is forwarded during teardown. It then unregisters
        /// all callbacks before releasing the handle, so the native side stops calling PDOHandler
        /// before the board goes away.
        /// </summary>
        public void Dispose()
        {
            ClearTriggers();
            QD_DefineCallbacks(boardHandle, null, null, null, null);
            // Release the board
            QD_ReleaseBoard(boardHandle);
        }

        #region Public Methods
        /// <summary>
        /// Reads the object at index.sub from a node and reinterprets its bytes as T. Any failure
        /// throws, so a returned code is 0. Example: with T = uint (4 bytes), a 2-byte reply passes
        /// the size check and the two unused bytes stay zero from the zeroed buffer, while a 6-byte
        /// reply throws.
        /// </summary>
        public short ReadSDO<T>(ushort node, ushort index, ushort sub, out T dataReceived, out double timestamp) 
        {   // The marshalling pinvoke stuff is ugly, but I've not found another way
            IntPtr pt = System.IntPtr.Zero;
            T theT = default(T);
            returnCode = 0;

            try
            {
                // allocate a buffer for the response, then cast it into a native structure
                byte[] b = new byte[256];
                // 256 bytes is the room given to the native call for the reply.
                pt = Marshal.AllocHGlobal(b.Length);
                // AllocHGlobal does not zero memory, so copying the zeroed array clears the block.
                // Bytes past a short reply therefore read as zero.
                Marshal.Copy(b, 0, pt, b.Length);
                // SDO number 1 is used for every read. bytesReceived goes in by ref, and its value
                // afterwards is taken as the reply length.
                returnCode = QD_ReadSDOEx(boardHandle, node, 1, index, sub, ref bytesReceived, pt, ref confirmationCode, out timestamp);

                if (0 != returnCode)
                {
                    ProcessException("QD_ReadSDO failed with " + DescribeReturnCode(returnCode, confirmationCode) + ", " + Describe(node, index, sub));
                }
                else if (Marshal.SizeOf(theT) < bytesReceived)
                {
                    // Marshal.SizeOf(theT) is the unmanaged size of T. A reply longer than that
                    // would not fit in T, so it is rejected rather than truncated.
                    ProcessException("QD_ReadSDO failed. Received data length greater than expected, " + Describe(node, index, sub));
                }
                else
                {
                    // theT.GetType() is the runtime type of default(T), which is the type
                    // PtrToStructure builds.
                    theT = (T)Marshal.PtrToStructure(pt, theT.GetType());
                }
            }
            finally
            {
                // Runs both on success and when an exception is thrown. FreeHGlobal does nothing
                // for IntPtr.Zero, which covers a failed allocation.
                Marshal.FreeHGlobal(pt);
            }

            dataReceived = theT;
            // Reached only when the read succeeded, so the value returned here is 0.
            return returnCode;
        }

        // Call this instead of ReadSDO<T>(out) when you are fetching strings 
        public short ReadSDO(ushort node, ushort index, ushort sub, out string str, out double timestamp)
        {   // The marshalling pinvoke stuff is ugly, but I've not found another way
            IntPtr pt = System.IntPtr.Zero;
            str = "";
            returnCode = 0;

            try
            {
                // allocate a buffer for the response, then read it as a string
                byte[] b = new byte[256];
                pt = Marshal.AllocHGlobal(b.Length);
                Marshal.Copy(b, 0, pt, b.Length);
                // Same native read and SDO number as the generic overload, but the reply length is
                // not compared with anything.
                returnCode = QD_ReadSDOEx(boardHandle, node, 1, index, sub, ref bytesReceived, pt, ref confirmationCode, out timestamp);

                if (0 != returnCode)
                {
                    ProcessException("QD_ReadSDO failed with " + DescribeReturnCode(returnCode, confirmationCode) + ", " + Describe(node, index, sub));
                }
                else
                {
                    // PtrToStringAnsi reads up to the first zero byte. The zeroed 256-byte buffer
                    // supplies that terminator after any reply shorter than 256 bytes.
                    str = Marshal.PtrToStringAnsi(pt);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pt);
            }

            return returnCode;
        }

        /// <summary>
        /// Writes arg to index.sub of a node, sending as many bytes as T's unmanaged size: a ushort
        /// sends 2 bytes, a uint sends 4. Any failure throws, so a returned code is 0.
        /// </summary>
        public short WriteSDO<T>(UInt16 node, UInt16 index, UInt16 sub, T arg)
        {  // The marshalling pinvoke stuff is ugly, but I've not found another way
            System.IntPtr pt = System.IntPtr.Zero;
            // bytesReceived serves as the outgoing length here, so after a write it holds the size
            // just sent.
            bytesReceived = (UInt16)Marshal.SizeOf(arg);
            returnCode = 0;

            try
            {
                pt = Marshal.AllocHGlobal(bytesReceived);
                // Copies arg into the unmanaged block in its marshalled layout.
                Marshal.StructureToPtr(arg, pt, true);
                // Also refreshes confirmationCode, which the error message includes when the
                // module aborts the transfer.
                returnCode = QD_WriteSDO(boardHandle, node, 1, index, sub, bytesReceived, pt, ref confirmationCode);

                if (0 != returnCode)
                {
                    ProcessException("QD_WriteSDO failed with " + DescribeReturnCode(returnCode, confirmationCode) + ", " + Describe(node, index, sub));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pt);
            }

            return returnCode;
        }

        /// <summary> Check for the existence of a node on the CAN bus</summary>
        public bool CheckNode(byte theNode)
        {
            // Never throws. Only zero counts as present, so any nonzero code, not just
            // node-not-found, gives false.
            returnCode = QD_SearchNode(boardHandle, theNode);
            return (0 == returnCode);
        }

        /// <summary> Get the current time in seconds </summary>
        public double GetTime() // in seconds
        {
            // InfoLogger stamps each log message with this value.
            return QD_TimeStamp();
        }

        public void AddPdoTrigger(PdoKey key, IPdoTrigger triggeredItem)
        {
            LogDebugInfo("Pdo Trigger Added: " + key.ToString());
            // The indexer adds or replaces, so a second trigger for the same node and PDO number
            // replaces the first. Each key has only one trigger receiving data.
            pdoTriggers[key] = triggeredItem;
        }

        public void ClearTriggers()
        {
            // PDOs that arrive afterwards find no matching key; they are still read from the queue
            // and then dropped.
            pdoTriggers.Clear();
        }
        #endregion

        #region Private Methods

        // This subroutine will be called when both of the following:
        //  1. A PDO has been received
        //  2. When a good CAN board handle has been initialized.
        // PDO received callback
        private void PDOHandler(byte queNum, byte canLine)
        {
            byte rNodeNum = 0;
            byte rPDONum = 0;
            byte rLength = 0;
            IntPtr Buf = System.IntPtr.Zero;
            double TimeStamp = 0;

            short returnCode = 0;

            // A zero handle means the board never opened, so no native read is attempted.
            if (boardHandle != 0)
            {
                // Read PDOs until the queue reports a non-zero return code (e.g. queue is empty).
                // Only the valid data of each received PDO is block copied.
                try
                {
                    // One 256-byte buffer serves every PDO in this drain. rLength is a byte, so at
                    // most 255 bytes are copied out of it.
                    Buf = Marshal.AllocHGlobal(256);
                    // PDOs with no registered trigger are still read, which removes them from the
                    // queue.
                    while (returnCode == 0)
                    {
                        returnCode = CANBus.QD_ReadPDOEx(boardHandle, ref rNodeNum, ref rPDONum, ref rLength, Buf, ref TimeStamp);
                        if (returnCode == 0)
                        {

                            // Matches a key registered with AddPdoTrigger only when both the node
                            // and the PDO number are equal.
                            PdoKey pdoKey = new PdoKey(rNodeNum, rPDONum);
                            if (pdoTriggers.ContainsKey(pdoKey))
                            {
                                // A fresh array for each PDO, so the trigger can keep it after the
                                // buffer is reused for the next read. Example: rLength 8 gives an
                                // 8-byte array, and rLength 0 gives an empty one.
                                byte[] b = new byte[rLength];
                                Marshal.Copy(Buf, b, 0, (int)rLength);
                                // Base64 keeps the binary payload printable in the debug log.
                                LogDebugInfo("PDO " + pdoKey.ToString() + " received with payload " + System.Convert.ToBase64String(b));

                                // PushData runs inside the callback. An exception from it is
                                // caught below, which ends this drain loop.
                                pdoTriggers[pdoKey].PushData(TimeStamp, b);
                            }
                        }
                    }
                }
                catch (CanBusException e)
                {
                    // Exceptions are logged and not rethrown, so nothing propagates back into the
                    // native library that invoked the callback.
                    LogError("CAN error: " + e.Message);
                }
                catch (Exception e)
                {
                    LogError("General Error: " + e.Message);
                }
                finally
                {
                    // Frees the drain buffer even after a logged exception.
                    Marshal.FreeHGlobal(Buf);
                }
            }
        }

        #region Exceptions and Errors
        /// <summary>
        /// Formats a return code with its table description. Only for code 4 does it add the
        /// confirmation code in eight hex digits with its abort description. Example: -7 gives
        /// "return code=-7 (Invalid handle passed), ", and 4 with confirmation 0x06020000 adds
        /// "conf code=0x06020000 (Object does not exist in the object dictionary.)".
        /// </summary>
        private string DescribeReturnCode(int returnCode, UInt32 confirmationCode = 0)
        {
            StringBuilder messageBuilder = new StringBuilder("return code=");
            messageBuilder.Append(returnCode);
            messageBuilder.Append(" (");
            messageBuilder.Append(errorList.GetDescription(returnCode));
            messageBuilder.Append("), ");

            if (returnCode == 4)
            {
                messageBuilder.Append(", conf code=");
                messageBuilder.Append("0x");
                messageBuilder.Append(confirmationCode.ToString("X8")); // put into hex for easy comparison with the spec
                // A zero confirmation code is printed as hex only, without the "Normal"
                // description.
                if (confirmationCode != 0)
                {
                    messageBuilder.Append(" (");
                    messageBuilder.Append(confirmationList.GetDescription(confirmationCode));
                    messageBuilder.Append(")");
                }
            }
            return messageBuilder.ToString();
        }

        /// <summary>
        /// Node-only form for calls with no index. It passes confirmation 0, so code 4 shows conf
        /// code=0x00000000.
        /// </summary>
        private string Describe(string errorMessage, byte node, int returnCode)
        {
            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.Append(errorMessage);
            messageBuilder.Append(": node=");
            messageBuilder.Append(node);
            messageBuilder.Append(", ");
            messageBuilder.Append(DescribeReturnCode((int)returnCode, 0));
            return messageBuilder.ToString();
        }

        /// <summary>
        /// Example: node 5, index 0x1018, sub 1 gives "node=5, idx=0x1018.1". Sub 10 prints as "A",
        /// because the sub-index is unpadded hex.
        /// </summary>
        private string Describe(UInt16 node, UInt16 index, UInt16 subIndex)
        {
            StringBuilder messageBuilder = new StringBuilder("node=");
            messageBuilder.Append(node);
            messageBuilder.Append(", idx=0x");
            messageBuilder.Append(index.ToString("X4")); // 4 digit HEX number, for easy comparison with the spec
            messageBuilder.Append(".");
            messageBuilder.Append(subIndex.ToString("X")); // HEX number
            return messageBuilder.ToString();
        }

        private string Describe(UInt16 node, UInt16 index, UInt16 subIndex, Int32 returnCode)
        {
            // Appends the return code, described with confirmation 0, to the node and index text.
            StringBuilder messageBuilder = new StringBuilder(Describe(node, index, subIndex));
            messageBuilder.Append(", ");
            messageBuilder.Append(DescribeReturnCode((int)returnCode, 0));
            return messageBuilder.ToString();
        }

        /// <summary>
        /// Starts with the message and the full type name of value, then adds the node/index text
        /// and the return code. value.GetType() needs a non-null value.
        /// </summary>
        private string Describe(string errorMessage, Object value, byte node, UInt16 index, UInt16 subIndex, Int32 returnCode, UInt32 confirmationCode = 0)
        {
            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.Append(errorMessage);
            messageBuilder.Append(" ");
            messageBuilder.Append(value.GetType().FullName);
            messageBuilder.Append(" ");
            messageBuilder.Append(Describe(node, index, subIndex));
            messageBuilder.Append(", ");
            messageBuilder.Append(DescribeReturnCode((int)returnCode, confirmationCode));
            return messageBuilder.ToString();
        }

        // Unified exception processing for lower level ReadPDO, Read/WriteSDO failures that are
        // returned as non-zero channel returncodes
        private void ProcessException(string message, byte node, Int32 returnCode)
        {
            // Folds the node and return code into the message, then throws through the
            // single-argument overload.
            ProcessException(Describe(message, node, returnCode));
        }

        private void ProcessException(string message)
        {
            // Throws every time it is called, so statements after a ProcessException call run only
            // when that branch was not taken.
            throw new CanBusException(message);
        }

        /// <summary>
        /// Builds text such as "function: wrong number of bytes (expected=4, received=2), node=..."
        /// and throws it as a CanBusException.
        /// </summary>
        private void ProcessWrongNumberOfBytesReceived(string function, int bytesExpected, UInt16 bytesReceived, byte node, UInt16 index, UInt16 subIndex)
        {
            StringBuilder messageBuilder = new StringBuilder(function);
            messageBuilder.Append(": wrong number of bytes (expected=");
            messageBuilder.Append(bytesExpected);
            messageBuilder.Append(", received=");
            messageBuilder.Append(bytesReceived);
            messageBuilder.Append("), ");
            messageBuilder.Append(Describe(node, index, subIndex));
            ProcessException(messageBuilder.ToString());
        }

        private void LogError(string errorMessage)
        {
            // Without a logger the message is dropped, so calls made before ErrorLog is assigned
            // have no effect.
            if (ErrorLog != null)
                ErrorLog.LogData(errorMessage);
        }

        private void LogDebugInfo(string debugMessage)
        {
            // Debug output, including the per-PDO payload lines, appears only once DebugLog is
            // assigned.
            if (DebugLog != null)
                DebugLog.LogData(debugMessage);
        }

        #endregion
#endregion
    }

}
