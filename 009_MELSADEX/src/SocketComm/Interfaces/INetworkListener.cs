namespace SocketComm.Interfaces
{
    /// <summary>
    /// Interface for classes that wrap SocketListeners to implement platform-specific 
    /// accepting code.
    /// </summary>
    public interface INetworkListener
    {
        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start();
        
        /// <summary>
        /// Stop this instance.
        /// </summary>
        void Stop();
        
        /// <summary>
        /// Block until a connection arrives.
        /// </summary>
        /// <returns>The connection.</returns>
        ISocketStream AcceptConnection();
    }
}
