using System;
using System.Linq;
using DilGui.Model.DataContainers;


namespace DilGui.Sequences
{
    /// <summary>
    /// The TEM sequence command for a thermal expansion temperature scan, edited, saved and
    /// reloaded as one text line.
    /// </summary>
    public class SeqCmdThermalExpansionMeas : SequenceCommandBase
    {
        /// <summary>
        /// Must differ from the other command Ids: MSM uses 2 and CON uses 3.
        /// </summary>
        public const int THERMEXP_MEAS_SEQ_ID = 1;
    
        TemperatureScanContainer _tempScan = new TemperatureScanContainer();

        public SeqCmdThermalExpansionMeas(ISequenceManager seqMgr) 
            : base(seqMgr)
        {
            // This is also the first token of the file line, which the parser skips by index. It
            // must therefore hold no spaces or quotes.
            Mnemonic = "TEM"; // 3 letter unique sequence command mnemonic.
            Toolbar = "Thermal Expansion"; // Text to be shown in MultiVu's toolbar for this particular sequence command.
        }

        public override int Id
        {
            get { return THERMEXP_MEAS_SEQ_ID; }
        }

        public override void InitParams()
        {
            // The as cast gives null if the model returns another container type.
            _tempScan = SequenceManager.GetDefaultsForMeasurementScan(DilGui.SequenceManager.MeasurementType.ThermalExpansion) as TemperatureScanContainer;
        }

        public override string GetToolbarString()
        {
            return Toolbar;
        }

        public override bool EditSeqCommand()
        {
            // This is called when a new measurement sequence command is added to the sequence,
            // or when an existing sequence command is being edited.

            var isOk = SequenceManager.HandleThermExpSeqCmdEdit(ref _tempScan);
            return isOk;
        }

        public override string GetEditorString()
        {
            //  edXXX "name" [TStart TFinal Rate]
            //  XXX is the mnemonic.
            //  name is the label that the user used for the measurement region.
            string strEditor;
            // For display only; the parser never reads it back. Temperatures are shown in K and
            // the rate in K/min, with three decimals.
            strEditor = Mnemonic + " \"" + _tempScan.Name + "\" From " + string.Format("{0,1:F3}", _tempScan.TempStart) + "K To " + string.Format("{0,1:F3}", _tempScan.TempFinal) + "K at " + string.Format("{0,1:F3}", _tempScan.TempRate) + "K/min";
            return strEditor;
        }

        public override string GetFileString()
        {
            string strFile;
            // Nine values follow the mnemonic, and their order must match th[1] to th[9] in
            // ParseCommandString. Name and Comment must not contain a double quote.
            strFile = Mnemonic + " \"" + _tempScan.Name + "\" \"" + _tempScan.Comment + "\" " + string.Format("{0,1:F3}", _tempScan.TempStart) + " " + string.Format("{0,1:F3}", _tempScan.TempFinal) + " " + string.Format("{0,1:F3}", _tempScan.TempRate) + " " + string.Format("{0:D1}", (int)_tempScan.Mode) + " " + string.Format("{0:D1}", (int)_tempScan.TempMode) + " " + string.Format("{0,1:F3}", _tempScan.SettleTime) + " " + string.Format("{0:D1}", Convert.ToInt32(_tempScan.StreamOnStart));
            return strFile;
        }

        public override bool ParseCommandString(string cmdStr)
        {
            //  edXXX "name" "comment" [TStart TFinal Rate Mode TempApproachType SettleTime StreamOnStart]
            //  XXX is the mnemonic.
            //  name is the label that the user used for the measurement region.

            //First split up the string parameter into a list of strings,
            //this should mostly contain numbers and strings in double quotes delimitted by white space
            var tokenList = cmdStr.Split('"');
            // Quoted parts stay whole and the rest is split on spaces, so th[1] is the name, th[2]
            // is the comment (possibly ""), and th[3] to th[9] are the numbers.
            var th = System.Linq.Enumerable.ToList(
                tokenList.Select((element, index) => index % 2 == 0  // If even index
                       ? element.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)  // Split the item
                       : new[] { element }) // Keep the entire item
                  .SelectMany(element => element));

            // Now parse each of these strings returning all to their original types.
            // (e.g. TEM, "20130302_134227_temp", "", 250, 100, 50, 1, 0, 0.25, 0)
            _tempScan.Name = th[1];
            _tempScan.Comment = th[2];
            _tempScan.TempStart = Convert.ToDouble(th[3]);
            _tempScan.TempFinal = Convert.ToDouble(th[4]);
            _tempScan.TempRate = Convert.ToDouble(th[5]);
            _tempScan.Mode = (AcquisitionMode)Convert.ToInt32(th[6]);
            _tempScan.TempMode = (TempApproachType)Convert.ToInt32(th[7]);
            _tempScan.SettleTime = Convert.ToDouble(th[8]);
            _tempScan.StreamOnStart = Convert.ToBoolean(Convert.ToInt32(th[9]));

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
            var isOk = SequenceManager.RunThermExpansionMeasurement(_tempScan);

            // 1 lets the sequence go on and 0 holds it. The initial value is always overwritten.
            bRetVal = Convert.ToInt32(isOk);
            return bRetVal;
        }

        public void SetParams(TemperatureScanContainer measScan)
        {
            // Copies field by field, so this command never shares the caller's container.
            _tempScan.Name = measScan.Name;
            _tempScan.Comment = measScan.Comment;
            _tempScan.TempStart = measScan.TempStart;
            _tempScan.TempFinal = measScan.TempFinal;
            _tempScan.TempRate = measScan.TempRate;
            _tempScan.Mode = measScan.Mode;
            _tempScan.TempMode = measScan.TempMode;
            _tempScan.SettleTime = measScan.SettleTime;
            _tempScan.StreamOnStart = measScan.StreamOnStart;
        }

        public void GetParams(ref TemperatureScanContainer measScan)
        {
            measScan.Name = _tempScan.Name;
            measScan.Comment = _tempScan.Comment;
            measScan.TempStart = _tempScan.TempStart;
            measScan.TempFinal = _tempScan.TempFinal;
            measScan.TempRate = _tempScan.TempRate;
            measScan.Mode = _tempScan.Mode;
            measScan.TempMode = _tempScan.TempMode;
            measScan.SettleTime = _tempScan.SettleTime;
            measScan.StreamOnStart = _tempScan.StreamOnStart;
        }
    }
}
