/*
 * COM-visible dual interface, so callers can bind either through the vtable or late through
 * IDispatch. The Guid identifies the interface to COM, and each DispId fixes the dispatch number a
 * late-bound caller uses. Changing a Guid or DispId therefore breaks callers that were built
 * against the old values. Measurement-related members take an hMeasure handle, and the
 * sequence-command members also take an hSeqCmd handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DilGui
{
    /// <summary>
    /// Dilatometer GUI interface to DOC.
    /// </summary>
    [Guid("0E788B4A-0174-4373-8CB8-235330CF6679")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IDilGuiInterface
    {
        // ReSharper disable InconsistentNaming

        [DispId(1)]
        int SubmitDatafile(string szDatafilePath, int mode);

        /// <summary>
        /// All three parameters are C# long, which is 64 bits wide.
        /// </summary>
        [DispId(2)]
        bool CommandMessage(long messageId, long wparam, long lParam);

        [DispId(3)]
        bool Install(int optHandle, int mainWndHandle, int bSimulating);

        [DispId(4)]
        bool UnInstall();

        [DispId(5)]
        bool Configure();

        [DispId(6)]
        int RunSequenceMeasurement(int hMeasure, string cmdStr);

        [DispId(7)]
        int AbortMeasurement(int hMeasure, int bQuery);
        
        [DispId(8)]
        int QueryAbort(int hMeasure);

        [DispId(9)]
        int DestroySeqCmd(int hMeasure, int hSeqCmd);

        [DispId(10)]
        int ParseCommandString(int hMeasure, int hSeqCmd, string cmdStr);

        [DispId(11)]
        string GetEditorString(int hMeasure, int hSeqCmd);

        [DispId(12)]
        string GetFileString(int hMeasure, int hSeqCmd);

        [DispId(13)]
        string GetToolbarString(int hMeasure, int hSeqCmd);

        [DispId(14)]
        int EditSeqCommand(int hMeasure, int hSeqCmd);

        [DispId(15)]
        int GetClassItem(int hMeasure, int lMode, int hSeqCmd);

        [DispId(16)]
        int InitParams(int hMeasure, int hSeqCmd);

        /// <summary>
        /// Takes the same arguments as Install, followed by one extra 64-bit canSimFlags value.
        /// </summary>
        [DispId(17)]
        bool InstallEx(int optHandle, int mainWndHandle, int bSimulating, Int64 canSimFlags);
        // ReSharper restore InconsistentNaming
    }
}
