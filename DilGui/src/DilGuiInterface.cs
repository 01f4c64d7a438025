/*
 * Handles the option's side of the host's COM calls. InstallEx, which Install calls with zero
 * flags, creates the proxy object and the main window that every later member uses, so it must run
 * first; UnInstall undoes those steps. Sequence commands made by GetClassItem are kept in _seqCmds
 * under their own handle until DestroySeqCmd removes them, and the editing and string calls look
 * them up there. Registration and RunSequenceMeasurement use throwaway commands built by
 * NewCommand instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DilGui.Sequences;

namespace DilGui
{
    /// <summary>
    /// The class the host application creates through COM. Install builds the main window, which
    /// starts and connects to the option controller, adds the option's menu items and registers
    /// the three sequence measurements under their command ids. The host then passes menu
    /// messages and sequence calls here; each sequence call goes to the command object its
    /// handle names.
    /// </summary>
    [ComVisible(true)]
    [Guid("990E0D5E-0ECD-41CA-B0FF-C945F64B97BF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId(DilGuiInterface.ProgIdName)]
    public class DilGuiInterface : IDilGuiInterface
    {
        public const string ProgIdName = "DilGui.DilGuiInterface";

        /// <summary>
        /// This one array drives both the registration loop in InstallEx and the removal loop in
        /// UnInstall, so the two stay in step. NewCommand must also recognise each id, because any
        /// id it does not recognise becomes a continuous command.
        /// </summary>
        private static readonly int[] MeasurementIds = { SeqCmdThermalExpansionMeas.THERMEXP_MEAS_SEQ_ID, SeqCmdMagnetostrictionMeas.MAGSTRICT_MEAS_SEQ_ID, SeqCmdContinuousMeas.CONTINUOUS_MEAS_SEQ_ID };

        private IMultiVu _multiVu;
        private MainWindow _mainWindow;
        private int _showMenuId;
        private int _aboutMenuId;
        /// <summary>
        /// Holds commands only from GetClassItem until DestroySeqCmd. Looking up a handle that was
        /// destroyed or never created makes the indexer throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, SequenceCommandBase> _seqCmds = new Dictionary<int, SequenceCommandBase>();

        public bool Install(int optHandle, int mainWndHandle, int bSimulating)
        {
            return InstallEx(optHandle, mainWndHandle, bSimulating, 0);
        }

        public bool InstallEx(int optHandle, int mainWndHandle, int bSimulating, long canSimFlags)
        {
            _multiVu = new QDMultiVu { hOption = optHandle };
            _mainWindow = new MainWindow(_multiVu, bSimulating);
            // Passed by ref so the call can store the menu id. CommandMessage later compares
            // incoming messages against this id, and UnInstall passes it back.
            _multiVu.AddMenuItem("Dilatometer...", ref _showMenuId);
            _multiVu.AddMenuItem("About Dilatometer...", ref _aboutMenuId);
            foreach (int id in MeasurementIds)
            {
                // A throwaway command is built only to read its Toolbar text and is not kept in
                // _seqCmds. NewCommand reads _mainWindow.SequenceManager, so this loop must run
                // after the main window is created.
                _multiVu.RegisterMeasurement(NewCommand(id).Toolbar, ProgIdName, id);
            }
            return true;
        }

        public bool UnInstall()
        {
            // The main window shuts down first. _multiVu is disposed last because the unregister
            // and menu-delete calls before it still go through it.
            _mainWindow.Shutdown();
            foreach (int id in MeasurementIds)
            {
                _multiVu.UnRegisterMeasurement(id);
            }
            _multiVu.DeleteMenuItem("Dilatometer...", _showMenuId);
            _multiVu.DeleteMenuItem("About Dilatometer...", _aboutMenuId);
            _multiVu.Dispose();
            return true;
        }

        public bool Configure()
        {
            _mainWindow.Show();
            _mainWindow.Activate();
            return true;
        }

        public bool CommandMessage(long messageId, long wparam, long lParam)
        {
            // messageId is a long compared against the int menu ids, so only an exact match opens
            // the window or the About box. Any other message returns false without touching the
            // window.
            if (messageId == _showMenuId) return Configure();
            if (messageId != _aboutMenuId) return false;
            _mainWindow.HandleHelpAbout();
            return true;
        }

        public int SubmitDatafile(string szDatafilePath, int mode)
        {
            return 0;
        }

        private SequenceCommandBase NewCommand(int hMeasure)
        {
            ISequenceManager seqMgr = _mainWindow.SequenceManager;
            SequenceCommandBase cmd;
            // THERMEXP_MEAS_SEQ_ID gives a thermal expansion command and MAGSTRICT_MEAS_SEQ_ID a
            // magnetostriction command. Every other value, whether or not it is a real id, gives a
            // continuous command.
            if (hMeasure == SeqCmdThermalExpansionMeas.THERMEXP_MEAS_SEQ_ID) cmd = new SeqCmdThermalExpansionMeas(seqMgr);
            else if (hMeasure == SeqCmdMagnetostrictionMeas.MAGSTRICT_MEAS_SEQ_ID) cmd = new SeqCmdMagnetostrictionMeas(seqMgr);
            else cmd = new SeqCmdContinuousMeas(seqMgr);
            // HMeasure is set after construction so the command records the measurement it was
            // made for. Its HSeqCmd handle is read from the command itself, in GetClassItem.
            cmd.HMeasure = hMeasure;
            return cmd;
        }

        /// <summary>
        /// Makes a new command for the measurement and hands its handle to the host.
        /// </summary>
        public int GetClassItem(int hMeasure, int lMode, int hSeqCmd)
        {
            SequenceCommandBase cmd = NewCommand(hMeasure);
            // Uses indexer assignment, so a repeated handle replaces the earlier command instead
            // of throwing.
            _seqCmds[cmd.HSeqCmd] = cmd;
            _multiVu.SetSeqCmdItem(hMeasure, cmd.HSeqCmd);
            return cmd.HSeqCmd;
        }

        public int DestroySeqCmd(int hMeasure, int hSeqCmd)
        {
            _seqCmds.Remove(hSeqCmd);
            _multiVu.ClrSeqCmdItem(hMeasure, hSeqCmd);
            return 0;
        }

        public int InitParams(int hMeasure, int hSeqCmd)
        {
            _seqCmds[hSeqCmd].InitParams();
            return 0;
        }

        public int EditSeqCommand(int hMeasure, int hSeqCmd)
        {
            return Convert.ToInt32(_seqCmds[hSeqCmd].EditSeqCommand());
        }

        public string GetEditorString(int hMeasure, int hSeqCmd)
        {
            return _seqCmds[hSeqCmd].GetEditorString();
        }

        public string GetFileString(int hMeasure, int hSeqCmd)
        {
            return _seqCmds[hSeqCmd].GetFileString();
        }

        public string GetToolbarString(int hMeasure, int hSeqCmd)
        {
            return _seqCmds[hSeqCmd].GetToolbarString();
        }

        public int ParseCommandString(int hMeasure, int hSeqCmd, string cmdStr)
        {
            return Convert.ToInt32(_seqCmds[hSeqCmd].ParseCommandString(cmdStr));
        }

        /// <summary>
        /// The host gives only the measurement and the command's parameters, so a fresh command
        /// of that measurement parses and runs them.
        /// </summary>
        public int RunSequenceMeasurement(int hMeasure, string cmdStr)
        {
            return NewCommand(hMeasure).RunSequenceMeasurement(cmdStr);
        }

        public int AbortMeasurement(int hMeasure, int bQuery)
        {
            // Aborts through the sequence manager regardless of the hMeasure and bQuery values.
            return Convert.ToInt32(_mainWindow.SequenceManager.AbortMeasurement());
        }

        public int QueryAbort(int hMeasure)
        {
            return 0;
        }
    }
}
