/*
 * GetCommand returns a bool and delivers the command text through an out string; the other members
 * return nothing.
 */
namespace SocketComm
{
    public interface IListener
    {
        void                    Shutdown            ();
        bool                    GetCommand          (out string command);
        void                    SendResponse        (string response);
        void                    Clear               ();
    }
}
