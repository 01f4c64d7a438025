using MELSADEX.Interfaces;

namespace MELSADEX.Command
{
    /// <summary>
    /// Writes into the global register, which the compiler supplies through GRegister.
    /// </summary>
    class SetGlobalCommand : SetRegisterCommandBase, IGlobalRegisterReceiver
    {
        /// <summary>
        /// Construct the SetGlobal command.
        /// </summary>
        public SetGlobalCommand()
        {
        }
        /// <summary>
        /// Set the global register.
        /// </summary>
        public IRegister GRegister
        {
            set { register = value; }
        }
    }
}
