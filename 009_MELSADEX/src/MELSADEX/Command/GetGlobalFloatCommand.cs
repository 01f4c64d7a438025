/*
 * Float register read whose register is supplied through the global-register setter.
 */
using MELSADEX.Interfaces;

namespace MELSADEX.Command
{
    internal class GetGlobalFloatCommand : GetRegisterFloatBase, IGlobalRegisterReceiver
    {
        public Interfaces.IRegister GRegister { set { register = value; } }
    }
}
