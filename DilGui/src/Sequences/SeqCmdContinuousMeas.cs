using System;
using System.Linq;
using DilGui.Model.DataContainers;


namespace DilGui.Sequences
{
    /// <summary>
    /// The CON sequence command for a continuous measurement, edited, saved and reloaded as one
    /// text line.
    /// </summary>
    public class SeqCmdContinuousMeas : SequenceCommandBase
    {
        /// <summary>
        /// Each command type needs a distinct Id; TEM uses 1 and MSM uses 2.
        /// </summary>
        public const int CONTINUOUS_MEAS_SEQ_ID = 3;

        ContinuousMeasurementScanContainer _contScan = new ContinuousMeasurementScanContainer();
        
        public SeqCmdContinuousMeas(ISequenceManager seqMgr)
            : base(seqMgr)
        {
            // This is also the first token of the file line, which the parser skips by index. It
            // must therefore hold no spaces or quotes.
            Mnemonic = "CON"; // 3 letter unique sequence command mnemonic.
            Toolbar  = "Continuous"; // Text to be shown in MultiVu's toolbar for this particular sequence command.
        }

        public override int Id
        {
            get { return CONTINUOUS_MEAS_SEQ_ID; }
        }

        public override void InitParams()
        {
            // The as cast gives null if the model returns another container type.
            _contScan = SequenceManager.GetDefaultsForMeasurementScan(DilGui.SequenceManager.MeasurementType.Continuous) as ContinuousMeasurementScanContainer;
        }

        public override string GetToolbarString()
        {
            return Toolbar;
        }

        public override bool EditSeqCommand()
        {
            // This is called when a new measurement sequence command is added to the sequence,
            // or when an existing sequence command is being edited.

            var isOk = SequenceManager.HandleContinuousSeqCmdEdit(ref _contScan);
            return isOk;
        }

        public override string GetEditorString()
        {
            //  edXXX "name" controlmode
            //  XXX is the mnemonic.
            //  name is the label that the user used for the measurement region.
            string strEditor = "";
            strEditor = Mnemonic + " \"" + _contScan.Name + "\" " + _contScan.ControlMode;
            return strEditor;
        }

        public override string GetFileString()
        {
            string strFile = "";
            // Name and Comment must not contain a double quote, because ParseCommandString splits
            // on quotes. Enums are written as integers and StreamOnStart as 0 or 1, e.g. CON "run"
            // "" 1 0 15.000 0.
            strFile = Mnemonic + " \"" + _contScan.Name + "\" \"" + _contScan.Comment + "\" " + 
                      string.Format("{0:D1}", (int)_contScan.ControlMode)          + " " +
                      string.Format("{0:D1}", (int)_contScan.Mode)                 + " " +
                      string.Format("{0,1:F3}", _contScan.SettleTime)              + " " +
                      string.Format("{0:D1}", Convert.ToInt32(_contScan.StreamOnStart));

            return strFile;
        }
        
        public override bool ParseCommandString(string cmdStr)
        {
            // First split up the string parameter into a list of strings,
            // this should mostly contain numbers and strings in double quotes delimitted by white space
            // (e.g. CON "2010/01/01_09:52:00:012" "" 1 0 15 0)
            var tokenList = cmdStr.Split('"');
            // Even indices lie outside quotes and are split on spaces; odd indices are quoted text
            // kept whole, so an empty comment survives as "". For CON "a b" "" 1 0 15 0 this gives
            // CON, a b, "", 1, 0, 15, 0.
            var th = System.Linq.Enumerable.ToList(
                tokenList.Select((element, index) => index % 2 == 0  // If even index
                       ? element.Split(new[] { ' ' },StringSplitOptions.RemoveEmptyEntries)  // Split the item
                       : new[] { element }) // Keep the entire item
                  .SelectMany(element => element));

            // Now parse each of these strings returning all to their original types..
            // (e.g. CON, "2010/01/01_09:52:00:012", "", 1, 0, 15.0, 0)
            _contScan.Name              = th[1];
            _contScan.Comment           = th[2];
            _contScan.ControlMode       = (MeasureAction)Convert.ToInt32(th[3]);
            _contScan.Mode              = (AcquisitionMode)Convert.ToInt32(th[4]);
            // SettleTime is written and read with the current culture, so a line reads back under
            // the culture it was written with.
            _contScan.SettleTime        = Convert.ToDouble(th[5]);
            _contScan.StreamOnStart     = Convert.ToBoolean(Convert.ToInt32(th[6]));

            // Reached only when every token parsed. A short line throws from the list indexer, and
            // a non-numeric token throws FormatException.
            return true;
        }

        public override int RunSequenceMeasurement(string paramString)
        {
            // paramString arrives without the mnemonic, so it is prefixed below to keep the
            // indices the parser expects.
            var bRetVal = 1;

            // build string for message
            var cmdString = Mnemonic + " " + paramString;

            // Call a handler to parse the string and read in the parameters.
            ParseCommandString(cmdString);

            // Call a handler to make the MVIServerATL call to start the dil measurement
            var isOk = SequenceManager.RunContinuousMeasurement(_contScan);

            // 1 lets the sequence go on and 0 holds it. The initial value is always overwritten.
            bRetVal = Convert.ToInt32(isOk);
            return bRetVal;
        }

        public void SetParams(ContinuousMeasurementScanContainer measScan)
        {
            // Copies field by field, so this command never shares the caller's container.
            _contScan.Name              = measScan.Name;
            _contScan.Comment           = measScan.Comment;
            _contScan.ControlMode       = measScan.ControlMode;
            _contScan.Mode              = measScan.Mode;
            _contScan.SettleTime        = measScan.SettleTime;
            _contScan.StreamOnStart     = measScan.StreamOnStart;
        }

        public void GetParams(ref ContinuousMeasurementScanContainer measScan)
        {
            // Fills the caller's container without handing out the command's own instance.
            measScan.Name               = _contScan.Name;
            measScan.Comment            = _contScan.Comment;
            measScan.ControlMode        = _contScan.ControlMode;
            measScan.Mode               = _contScan.Mode;
            measScan.SettleTime         = _contScan.SettleTime;
            measScan.StreamOnStart      = _contScan.StreamOnStart;
        }
    }
}
