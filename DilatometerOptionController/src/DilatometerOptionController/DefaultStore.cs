/*
 * Keeps the default settings used for new views, calibrations and generator parameters. Each
 * setter stores what ShallowCopy returns for the given record. For view records and baseline
 * parameters, the setter resets the name to a new record's default. For every view except the
 * merged view, it also empties the measurement region list, so a stored default names no
 * particular item or region. Getters return the stored instance itself, so changes made through a
 * getter alter the default directly.
 */
namespace DilatometerOptionController
{
    using Records;

    public class DefaultStore
    {
        #region Private Members

        /// <summary>
        /// The setters replace each view default as a whole; this class never edits their fields
        /// one by one.
        /// </summary>
        DilatometerOptionController.Records.RawDilationViewRecord rawDilationView;
        DilatometerOptionController.Records.ThermExpViewRecord thermExpViewRecord;
        DilatometerOptionController.Records.MagnetostrictionViewRecord magnetostrictionViewRecord;
        DilatometerOptionController.Records.MergedViewRecord mergedView;
        
        DilatometerOptionController.Records.CellCalibration cellCalibration;
        DilatometerOptionController.Records.ProbeCalibration probeCalibration;
        /// <summary>
        /// Thermal expansion and magnetostriction have separate slots, chosen by
        /// SetBaselineGenParams.
        /// </summary>
        private BaselineGeneratorParams thermBaselineGenParams;
        private BaselineGeneratorParams magBaselineGenParams;

        private CellConstGenParams cellConstGenParams;
        #endregion

        #region Public Properties & Methods
        /// <summary>
        /// Every member starts as a new record, so each getter returns a non-null value before any
        /// setter runs.
        /// </summary>
        public DefaultStore()
        {
            rawDilationView = new DilatometerOptionController.Records.RawDilationViewRecord();
            thermExpViewRecord = new DilatometerOptionController.Records.ThermExpViewRecord();
            magnetostrictionViewRecord = new DilatometerOptionController.Records.MagnetostrictionViewRecord();
            mergedView = new DilatometerOptionController.Records.MergedViewRecord();

            cellCalibration = new DilatometerOptionController.Records.CellCalibration();
            probeCalibration = new DilatometerOptionController.Records.ProbeCalibration();
            thermBaselineGenParams = new BaselineGeneratorParams();
            magBaselineGenParams = new BaselineGeneratorParams();
            cellConstGenParams = new CellConstGenParams();
        }

        public DilatometerOptionController.Records.RawDilationViewRecord RawDilationView
        {
            get { return rawDilationView; } 
            set { SetRawView(value); }
        }

        public DilatometerOptionController.Records.ThermExpViewRecord ThermExpView 
        { 
            get { return thermExpViewRecord; }
            set { SetThermView(value); }
        }

        public DilatometerOptionController.Records.MagnetostrictionViewRecord MagnetostrictionView 
        { 
            get { return magnetostrictionViewRecord; } 
            set { SetMagnetostriction(value); }
        }

        public DilatometerOptionController.Records.MergedViewRecord MergedView 
        {
            get { return mergedView; }
            set { SetMergedView(value); }
        }
        
        /// <summary>
        /// Dispatches on the runtime type of rec through the matching property setter, so the same
        /// name and region resets apply. A null rec or any other ViewRecord subtype changes
        /// nothing.
        /// </summary>
        public void SetView(DilatometerOptionController.Records.ViewRecord rec)
        {
            if( rec as DilatometerOptionController.Records.RawDilationViewRecord != null)
            {
                this.RawDilationView = rec as DilatometerOptionController.Records.RawDilationViewRecord;
            }
            else if (rec as DilatometerOptionController.Records.ThermExpViewRecord != null)
            {
                this.ThermExpView = rec as DilatometerOptionController.Records.ThermExpViewRecord;
            }
            else if (rec as DilatometerOptionController.Records.MagnetostrictionViewRecord != null)
            {
                this.MagnetostrictionView = rec as DilatometerOptionController.Records.MagnetostrictionViewRecord;
            }
            else if (rec as DilatometerOptionController.Records.MergedViewRecord != null)
            {
                this.MergedView = rec as DilatometerOptionController.Records.MergedViewRecord;
            }
        }

        public DilatometerOptionController.Records.CellCalibration CellCal 
        { 
            get { return cellCalibration; }
            set { SetCellCalibration(value); }
        }

        public DilatometerOptionController.Records.ProbeCalibration ProbeCal 
        { 
            get { return probeCalibration; }
            set { SetProbeCalibration(value); }
        }

        public CellConstGenParams CellConstGen
        {
            get { return cellConstGenParams; }
            set { SetCellConstGenParams(value); }
        }

        /// <summary>
        /// Routes by baselineType: ThermalExpansion goes to the thermal slot, and every other type
        /// goes to the magnetic slot.
        /// </summary>
        public void SetBaselineGenParams(BaselineGeneratorParams parms)
        {
            if( parms.baselineType == BaselineType.ThermalExpansion)
                ThermBaselineTableGen = parms;
            else
                MagBaselineTableGen = parms;
        }

        public BaselineGeneratorParams ThermBaselineTableGen 
        {
            get { return thermBaselineGenParams; }
            set { SetThermBaselineGenParams(value); }
        }
        public BaselineGeneratorParams MagBaselineTableGen 
        {
            get { return magBaselineGenParams; }
            set { SetMagBaselineGenParams(value); }
        }
        
        #endregion

        #region Private Members
        private void SetRawView(DilatometerOptionController.Records.RawDilationViewRecord rec)
        {
            // A new record supplies the default name, so the name that rec carried is not kept.
            var defaultRec = new RawDilationViewRecord();
            this.rawDilationView = rec.ShallowCopy<RawDilationViewRecord>();
            RawDilationView.name = defaultRec.name;
            // The region ids are replaced with an empty array so the stored default is tied to no
            // measurement region.
            rawDilationView.measureRegionIds = new string[0]{};
        }

        private void SetThermView(DilatometerOptionController.Records.ThermExpViewRecord rec)
        {
            var defaultRec = new ThermExpViewRecord();
            this.thermExpViewRecord = rec.ShallowCopy<ThermExpViewRecord>();
            thermExpViewRecord.name = defaultRec.name;
            thermExpViewRecord.measureRegionIds = new string[0] {};
        }

        private void SetMagnetostriction(DilatometerOptionController.Records.MagnetostrictionViewRecord rec)
        {
            var defaultRec = new MagnetostrictionViewRecord();
            this.magnetostrictionViewRecord = rec.ShallowCopy<MagnetostrictionViewRecord>();
            magnetostrictionViewRecord.name = defaultRec.name;
            magnetostrictionViewRecord.measureRegionIds = new string[0] { };
        }

        private void SetMergedView(DilatometerOptionController.Records.MergedViewRecord rec)
        {
            var defaultRec = new MergedViewRecord();
            this.mergedView = rec.ShallowCopy<MergedViewRecord>();
            // Unlike the other views, the merged view has no region list cleared here.
            this.mergedView.name = defaultRec.name;
        }

        /// <summary>
        /// Calibration records are stored as ShallowCopy returns them, with no fields reset.
        /// </summary>
        private void SetCellCalibration(DilatometerOptionController.Records.CellCalibration rec)
        {
            this.cellCalibration = rec.ShallowCopy<CellCalibration>();
        }

        private void SetProbeCalibration(DilatometerOptionController.Records.ProbeCalibration rec)
        {
            this.probeCalibration = rec.ShallowCopy<ProbeCalibration>();
        }

        /// <summary>
        /// ShallowCopy uses MemberwiseClone, so later reassignments of parms' properties do not
        /// reach the stored value, and the reverse also holds.
        /// </summary>
        private void SetCellConstGenParams(CellConstGenParams parms)
        {
            cellConstGenParams = parms.ShallowCopy();
        }


        /// <summary>
        /// Resets the table name to the default so the stored parameters carry no particular
        /// table's name; SetMagBaselineGenParams does the same for the magnetic slot.
        /// </summary>
        private void SetThermBaselineGenParams(BaselineGeneratorParams parms)
        {
            var defaults = new BaselineGeneratorParams();
            thermBaselineGenParams = parms.ShallowCopy();
            thermBaselineGenParams.tableName = defaults.tableName;
        }
        private void SetMagBaselineGenParams(BaselineGeneratorParams parms)
        {
            var defaults = new BaselineGeneratorParams();
            magBaselineGenParams = parms.ShallowCopy();
            magBaselineGenParams.tableName = defaults.tableName;
        }
        #endregion
    }
}
