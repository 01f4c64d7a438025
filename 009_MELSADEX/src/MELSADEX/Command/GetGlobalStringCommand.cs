/*
 * String register read whose register is supplied through the global-register setter.
 */
using MELSADEX.Interfaces;

namespace MELSADEX.Command
{
    internal class GetGlobalStringCommand : GetRegisterStringBase, IGlobalRegisterReceiver
    {
        public Interfaces.IRegister GRegister { set { register = value; } }
    }
}
