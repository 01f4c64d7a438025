using System;
using ErrorModule;

namespace BRIRIREX.CANBus.Interfaces
{
    /// <summary>
    /// Most calls return a short status. The out values are assigned even on failure, so check the
    /// status first.
    /// </summary>
    public interface ICANBus
    {
        //
        // Points available to read from a CANBus module
        //
        short ReadSDO<T>(ushort node, ushort index, ushort sub, out T dataReceived, out double timestamp);
        short ReadSDO(ushort node, ushort index, ushort sub, out String str, out double timestamp);

        //
        // Points available to write a module
        //
        short WriteSDO<T>(ushort node, ushort index, ushort sub, T arg);

        //
        // Set the operation status
        //
        short SetOperational(byte node);
        /// <summary>
        /// The NMT calls take a byte node, while the SDO calls take a ushort.
        /// </summary>
        short SetPreOperational(byte node);

        //
        // Function that confirms NMT presence of a Node
        //
        bool CheckNode(byte theNode);
        double GetTime();

        void AddPdoTrigger(PdoKey key, IPdoTrigger trigger);
        void ClearTriggers();
    }

    public interface IPdoTrigger
    {
        void PushData(double timestamp, byte[] pdoData);
    }

}
