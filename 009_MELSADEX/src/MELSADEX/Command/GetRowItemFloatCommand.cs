/*
 * Float register read whose register comes through the row-register setter.
 */
namespace MELSADEX.Command
{
    internal class GetRowItemFloatCommand : GetRegisterFloatBase, MELSADEX.Interfaces.IRowRegisterReceiver
    {
        public Interfaces.IRegister RRegister { set { register = value; } }
    }
}
