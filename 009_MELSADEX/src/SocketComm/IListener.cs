using System.Linq;
using System.Net.Sockets;

namespace SocketComm
{
    /// <summary>
    /// Interface for the SocketListener class.
    /// </summary>
    /// 
    public interface IListener
    {
		/// <summary>
		/// Re-initialize the listener. Used for stress testing.
		/// </summary>
		void Shutdown();

        /// <summary>
        /// Get the command from the command buffer.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if command was made available, <c>false</c> otherwise.
        /// </returns>
        /// <param name="command">Command.</param>
        bool GetCommand(out string command);
        
        /// <summary>
        /// Send a string response to the client.
        /// </summary>
        /// <param name="response">Response.</param>
        void SendResponse(string response);
    }
}
