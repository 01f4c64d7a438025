/*
 * Float register read bound to the row register through RRegister.
 */
namespace MELSADEX.Command
{
    class GetRowItemFloatCommand:GetRegisterFloatBase, MELSADEX.Interfaces.IRowRegisterReceiver
    {
        public MELSADEX.Interfaces.IRegister RRegister { set { register = value; } }
    }
}
