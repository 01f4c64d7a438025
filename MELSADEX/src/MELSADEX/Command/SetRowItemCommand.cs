/*
 * Register write bound to the row register through RRegister.
 */
namespace MELSADEX.Command
{
    class SetRowItemCommand : SetRegisterCommandBase, MELSADEX.Interfaces.IRowRegisterReceiver
    {
        public MELSADEX.Interfaces.IRegister RRegister { set { register = value; } }
    }
}
