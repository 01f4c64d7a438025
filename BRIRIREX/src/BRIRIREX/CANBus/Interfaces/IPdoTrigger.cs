/*
 * Declares a contract for pushing timestamped byte payloads into a receiver.
 */
namespace BRIRIREX.CANBus.Interfaces
{
    public interface IPdoTrigger
    {
        void        PushData            (double timestamp, byte[] pdoData);
    }
}
