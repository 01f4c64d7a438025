using System;
using System.Runtime.CompilerServices;

namespace BRIRIREX.CANBus.Interfaces
{
    public interface ICANBus
    {
        /// <summary>
        /// Returns a short status code. The value and its bus timestamp come back in the out
        /// parameters.
        /// </summary>
        short ReadSDO<T>(ushort node, ushort index, ushort sub, out T dataReceived, 
            out double timestamp);
        short ReadSDO(ushort node, ushort index, ushort sub, out string str,
            out double timestamp);
        short WriteSDO<T>(ushort node, ushort index, ushort sub, T arg);
        short SetOperational(byte node);
        short SetPreOperational(byte node);
        bool CheckNode(byte theNode);
        /// <summary>
        /// Shared clock for every read and write trigger and for the log's time fields.
        /// </summary>
        Double GetTime();

        /// <summary>
        /// Adds a pdo trigger instance that will be triggered if the designated
        /// pdo frame data is received from a designated device.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="trigger"></param>
        void AddPdoTrigger(PdoKey key, IPdoTrigger trigger);

        /// <summary>
        /// Clears any existing pdo triggers.
        /// </summary>
        void ClearTriggers();
    }

    /// <summary>
    /// Instances of objects that implement the interface can have pushed data
    /// from targeted Pdo frames. 
    /// </summary>
    public interface IPdoTrigger
    {
        /// <summary>
        /// Callback function for pdo trigger.
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="pdoData"></param>
        void PushData(double timestamp, byte[] pdoData);
    }
}
