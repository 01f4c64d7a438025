using MELSADEX.Interfaces;

namespace MELSADEX.Command
{
    /// <summary>
    /// Writes into the row register, which the compiler supplies through RRegister.
    /// </summary>
    class SetRowItemCommand : SetRegisterCommandBase, IRowRegisterReceiver
    {
        /// <summary>
        /// Construct the SetRowItem command.
        /// </summary>
        public SetRowItemCommand()
        {
        }
        /// <summary>
        /// Set the row register.
        /// </summary>
        public IRegister RRegister
        {
            set { register = value; }
        }
    }
}
