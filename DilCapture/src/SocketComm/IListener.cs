namespace SocketComm
{
    /// <summary>
    /// Interface for listening and parsing commands sent over a socket connection
    /// </summary>
    public interface IListener
    {
        /// <summary>
        /// Sends a shutdown command to the listener
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Gets a command from the listening port
        /// </summary>
        /// <param name="command">The command retrieved from the socket</param>
        /// <returns>True if the read was successful, otherwise false</returns>
        bool GetCommand(out string command);

        /// <summary>
        /// Sends a response to a received command
        /// </summary>
        /// <param name="response">The response string to send</param>
        void SendResponse(string response);

        /// <summary>
        /// Clear any pending data on the connection
        /// </summary>
        void Clear();
    }
}
