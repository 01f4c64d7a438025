using System;
using System.Linq;

namespace BRIRIREX.CANBus.Interfaces
{
    /// <summary>
    /// Interface for CANBusInterface
    /// </summary>
    public interface ICANBus
    {
        /// <summary>
        /// Read the SDO converting the data to type.
        /// </summary>
        /// <returns>The S.</returns>
        /// <param name="node">Node.</param>
        /// <param name="index">Index.</param>
        /// <param name="sub">Sub.</param>
        /// <param name="dataReceived">Data received.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        short ReadSDO<T>(ushort node, ushort index, ushort sub, out T dataReceived, out double timestamp);

        /// <summary>
        /// Reads the string SDO.
        /// </summary>
        /// <returns>The S.</returns>
        /// <param name="node">Node.</param>
        /// <param name="index">Index.</param>
        /// <param name="sub">Sub.</param>
        /// <param name="str">String.</param>
        short ReadSDO(ushort node, ushort index, ushort sub, out String str, out double timestamp);

        /// <summary>
        /// Writes the S.
        /// </summary>
        /// <returns>The S.</returns>
        /// <param name="node">Node.</param>
        /// <param name="index">Index.</param>
        /// <param name="sub">Sub.</param>
        /// <param name="arg">Argument.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        short WriteSDO<T>(ushort node, ushort index, ushort sub, T arg);

        /// <summary>
        /// Check if the specified node connected (operational).
        /// </summary>
        /// <param name="theNode">The node.</param>
        bool CheckNode(byte theNode);

        /// <summary>
        /// Get the current time. Starts the first time it is called
        /// </summary>
        /// <returns></returns>
        double GetTime();

        /// <summary>
        /// Add a PdoTrigger to be called with data from a particular Tpdo.
        /// </summary>
        /// <param name="key">PdoKey for the trigger</param>
        void AddPdoTrigger(PdoKey key, IPdoTrigger trigger);

        /// <summary>
        /// Clear all registered PdoTriggers. Called at start of each session.
        /// </summary>
        void ClearTriggers();

    }

    /// <summary>
    /// Interface for triggering other components with a Tpdo message from CANBusInterface.
    /// </summary>
    public interface IPdoTrigger
    {
        /// <summary>
        /// Call at the trigger to send the data. 
        /// 
        /// Timestamping time and place decided by receiving class. Likely at time of call, or at the point the 
        /// data is pushed over the channel, or even by an intermediary between the trigger and 
        /// the final endpoint.
        /// </summary>
        /// <param name="pdoData">Binary data.</param>
        void PushData(double timestamp, byte[] pdoData);
    }
}
