/*
 * Keeps the most recent temperature-scan, field-scan and continuous-measure parameters. Each
 * property setter copies the listed fields into an object created in the constructor rather than
 * storing the caller's reference. The getter therefore always returns the same instance, and any
 * field a setter does not list keeps its earlier value.
 */
using DilatometerOptionController.Measurement;

namespace DilatometerOptionController
{
    internal class History
    {
        private TempScanParams tempScan;
        private FieldScanParams fieldScan;
        private ContinuousMeasureParams continuousMeasure;

        public History()
        {
            tempScan = new TempScanParams();
            fieldScan = new FieldScanParams();
            continuousMeasure = new ContinuousMeasureParams();
        }

        /// <summary>
        /// The getter returns the stored object itself, so a caller that edits it edits the history
        /// directly.
        /// </summary>
        public TempScanParams lastTempScan { get { return tempScan; } set { SetTempScan(value); } }

        /// <summary>
        /// Copies field by field, so the history never holds the argument; a null argument throws
        /// at the first field read.
        /// </summary>
        private void SetTempScan(TempScanParams ts)
        {
            tempScan.Mode = ts.Mode;
            tempScan.Settle_Time = ts.Settle_Time;
            tempScan.StreamOnStart = ts.StreamOnStart;
            tempScan.Temp_Mode = ts.Temp_Mode;
            tempScan.Temp_Rate = ts.Temp_Rate;
            tempScan.Temp_SP_Final = ts.Temp_SP_Final;
            tempScan.Temp_SP_Start = ts.Temp_SP_Start;
        }

        public FieldScanParams lastFieldScan { get { return fieldScan; } set { SetFieldScan(value); } }

        private void SetFieldScan(FieldScanParams fs)
        {
            fieldScan.Approach = fs.Approach;
            fieldScan.Field_Mode = fs.Field_Mode;
            fieldScan.Field_Rate = fs.Field_Rate;
            fieldScan.Field_SP_Final = fs.Field_SP_Final;
            fieldScan.Field_SP_Start = fs.Field_SP_Start;
            fieldScan.Mode = fs.Mode;
            fieldScan.Settle_Time = fs.Settle_Time;
            fieldScan.StreamOnStart = fs.StreamOnStart;
        }

        public ContinuousMeasureParams lastContinuousMeasure { get { return continuousMeasure; } set { SetContinuousMeasure(value); } }

        /// <summary>
        /// Copies only these four fields; anything else on the stored object keeps its previous
        /// value.
        /// </summary>
        private void SetContinuousMeasure(ContinuousMeasureParams cm)
        {
            continuousMeasure.ControlMode = cm.ControlMode;
            continuousMeasure.Mode = cm.Mode;
            continuousMeasure.Settle_Time = cm.Settle_Time;
            continuousMeasure.StreamOnStart = cm.StreamOnStart;
        }
    }
}
