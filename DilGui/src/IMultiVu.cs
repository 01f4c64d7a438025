/*
 * Wraps host calls for menu items, measurement registration, sequence command items, graph
 * display, hold-off state and device commands; most members return int codes, and implementers
 * must be disposed.
 */
using System;

namespace DilGui
{
    public interface IMultiVu : IDisposable
    {
        long hOption { get; set; }

        int EnableMenuItem(int msgId, int enbl);
        int AddMenuItem(string menuStr, ref int msgId);
        int CheckMenuItem(int msgId, int setCheck);
        int RegisterMeasurement(string measureName, string progID, int id);
        int DeleteMenuItem(string menuStr, int msgId);
        int UnRegisterMeasurement(int measHandle);
        int SetSeqCmdItem(int measHandle, int seqHandle);
        int ClrSeqCmdItem(int measHandle, int seqCmdHandle);
        int DisplayGraph(string path);
        int SequenceMeasure(string seqstr);
        void SetHoldoffState(int state);
        int GetMacroState();
        /// <summary>
        /// Reply and error are passed by ref, so the call can write both back to the caller.
        /// </summary>
        int SendPpmsCommand(string cmd, ref string reply, ref string error, int device, double timeout);



    }
}
