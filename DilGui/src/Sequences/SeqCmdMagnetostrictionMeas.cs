using System;
using System.Linq;
using DilGui.Model.DataContainers;


namespace DilGui.Sequences
{
    /// <summary>
    /// The MSM sequence command for a magnetostriction field scan, edited, saved and reloaded as
    /// one text line.
    /// </summary>
    public class SeqCmdMagnetostrictionMeas : SequenceCommandBase
    {
        /// <summary>
        /// Must differ from the other command Ids: TEM uses 1 and CON uses 3.
        /// </summary>
        public const int MAGSTRICT_MEAS_SEQ_ID = 2;

        FieldScanContainer _fieldScan = new FieldScanContainer();


        public SeqCmdMagnetostrictionMeas(ISequenceManager seqMgr)
            : base(seqMgr)
        {
            // This is also the first token of the file line, which the parser skips by index. It
            // must therefore hold no spaces or quotes.
            Mnemonic = "MSM"; // 3 letter unique sequence command mnemonic.
            Toolbar  = "Magnetostriction"; // Text to be shown in MultiVu's toolbar for this particular sequence command.
        }

        public override int Id
        {
            get { return MAGSTRICT_MEAS_SEQ_ID; }
        }

        public override void InitParams()
        {
            // The as cast gives null if the model returns another container type.
            _fieldScan = SequenceManager.GetDefaultsForMeasurementScan(DilGui.SequenceManager.MeasurementType.Magnetostriction) as FieldScanContainer;
        }

        public override string GetToolbarString()
        {
            return Toolbar;
        }

        public override bool EditSeqCommand()
        {
            // This is called when a new measurement sequence command is added to the sequence,
            // or when an existing sequence command is being edited.

            var isOk = SequenceManager.HandleMagnetostricionSeqCmdEdit(ref _fieldScan);
            return isOk;
        }

        public override string GetEditorString()
        {
            //  edXXX "name" [FieldStart FieldFinal Rate]
            //  XXX is the mnemonic.
            //  name is the label that the user used for the measurement region.
            string strEditor;
            // For display only; the parser never reads it back. Fields are shown in Oe and the
            // rate in Oe/sec, with three decimals.
            strEditor = Mnemonic + " \"" + _fieldScan.Name + "\" From " + string.Format("{0,1:F3}", _fieldScan.FieldStart) + "Oe To " + string.Format("{0,1:F3}", _fieldScan.FieldFinal) + "Oe at " + string.Format("{0,1:F3}", _fieldScan.FieldRate) + "Oe/sec";
            return strEditor;
        }

        public override string GetFileString()
        {
            string strFile;
            // Ten values follow the mnemonic, and their order must match th[1] to th[10] in
            // ParseCommandString. Name and Comment must not contain a double quote. Example: MSM
            // "h1" "" 0.000 10000.000 50.000 1 0 0 0.250 0.
            strFile = Mnemonic + " \"" + _fieldScan.Name + "\" \"" + _fieldScan.Comment + "\" " + string.Format("{0,1:F3}", _fieldScan.FieldStart) + " " + string.Format("{0,1:F3}", _fieldScan.FieldFinal) + " " + string.Format("{0,1:F3}", _fieldScan.FieldRate) + " " + string.Format("{0:D1}", (int)_fieldScan.Mode) + " " + string.Format("{0:D1}", (int)_fieldScan.FieldApproachMode) + " " + string.Format("{0:D1}", (int)_fieldScan.MagnetDriveMode) + " " + string.Format("{0,1:F3}", _fieldScan.SettleTime) + " " + string.Format("{0:D1}", Convert.ToInt32(_fieldScan.StreamOnStart));
            return strFile;
        }

        public override bool ParseCommandString(string cmdStr)
        {
            //  edXXX "name" "comment" [FieldStart FieldFinal Rate Mode FieldApproachType MagnetDriveType SettleTime StreamOnStart]
            //  XXX is the mnemonic.
            //  name is the label that the user used for the measurement region.
            //First split up the string parameter into a list of strings,
            //this should mostly contain numbers and strings in double quotes delimitted by white space
            var tokenList = cmdStr.Split('"');
            // Quoted parts stay whole and the rest is split on spaces, so MSM "h1" "" followed by
            // eight numbers gives th[0] = MSM, th[1] = h1, th[2] = "" and the numbers from th[3]
            // to th[10].
            var th = System.Linq.Enumerable.ToList(
                tokenList.Select((element, index) => index % 2 == 0  // If even index
                       ? element.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)  // Split the item
                       : new[] { element }) // Keep the entire item
                  .SelectMany(element => element));

            // Now parse each of these strings returning all to their original types.
            _fieldScan.Name                  = th[1];
            _fieldScan.Comment               = th[2];
            // Doubles are parsed with the current culture, matching the F3 formatting used when
            // writing.
            _fieldScan.FieldStart            = Convert.ToDouble(th[3]);
            _fieldScan.FieldFinal            = Convert.ToDouble(th[4]);
            _fieldScan.FieldRate             = Convert.ToDouble(th[5]);
            _fieldScan.Mode                  = (AcquisitionMode)Convert.ToInt32(th[6]);
            _fieldScan.FieldApproachMode     = (FieldApproachType)Convert.ToInt32(th[7]);
            _fieldScan.MagnetDriveMode       = (MagnetMode)Convert.ToInt32(th[8]);
            _fieldScan.SettleTime            = Convert.ToDouble(th[9]);
            _fieldScan.StreamOnStart         = Convert.ToBoolean(Convert.ToInt32(th[10]));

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
            var isOk = SequenceManager.RunMagnetostrictionMeasurement(_fieldScan);

            // 1 lets the sequence go on and 0 holds it. The initial value is always overwritten.
            bRetVal = Convert.ToInt32(isOk);
            return bRetVal;
        }

        public void SetParams(FieldScanContainer measScan)
        {
            // Copies field by field, so this command never shares the caller's container.
            _fieldScan.Name                 = measScan.Name;
            _fieldScan.Comment              = measScan.Comment;
            _fieldScan.FieldStart           = measScan.FieldStart;
            _fieldScan.FieldFinal           = measScan.FieldFinal;
            _fieldScan.FieldRate            = measScan.FieldRate;
            _fieldScan.Mode                 = measScan.Mode;
            _fieldScan.FieldApproachMode    = measScan.FieldApproachMode;
            _fieldScan.MagnetDriveMode      = measScan.MagnetDriveMode;
            _fieldScan.SettleTime           = measScan.SettleTime;
            _fieldScan.StreamOnStart        = measScan.StreamOnStart;
        }

        public void GetParams(ref FieldScanContainer measScan)
        {
            // Fills the caller's container without handing out the command's own instance.
            measScan.Name                = _fieldScan.Name;
            measScan.Comment             = _fieldScan.Comment;
            measScan.FieldStart          = _fieldScan.FieldStart;
            measScan.FieldFinal          = _fieldScan.FieldFinal;
            measScan.FieldRate           = _fieldScan.FieldRate;
            measScan.Mode                = _fieldScan.Mode;
            measScan.FieldApproachMode   = _fieldScan.FieldApproachMode;
            measScan.MagnetDriveMode     = _fieldScan.MagnetDriveMode;
            measScan.SettleTime          = _fieldScan.SettleTime;
            measScan.StreamOnStart       = _fieldScan.StreamOnStart;
        }
    }
}
