/*
 * Declares an internal interface whose only member is a set-only IRegister property, so it offers
 * no getter.
 */
using Common;

namespace FileIO.Interfaces 
{
    interface IRowRegisterReceiver
    {
        IRegister               RRegister                { set; }
    }
}
