namespace MELSADEX.Interfaces
{
    /// <summary>
    /// Commands implementing this are handed the global register through GRegister.
    /// </summary>
    interface IGlobalRegisterReceiver
    {
        IRegister GRegister { set;}
    }

}
