/*
 * Exposes the sequence-level edit, run, abort and status calls behind an interface, so the model
 * can depend on it and tests can swap it. Each measurement kind has its own edit and run pair.
 */
using DilGui.Model.DataContainers;
using MeasurementType = DilGui.SequenceManager.MeasurementType;

namespace DilGui
{
    /// <summary>
    /// Interface for Seqeunce Manager implementation.  Exists for DI reasons and testing.
    /// </summary>
    public interface ISequenceManager
    {
        /// <summary>
        /// Edit methods take the container by ref, so an edit can replace the caller's container
        /// object.
        /// </summary>
        bool HandleThermExpSeqCmdEdit(ref TemperatureScanContainer tempScan);
        bool RunThermExpansionMeasurement(TemperatureScanContainer tempScan);
        bool HandleMagnetostricionSeqCmdEdit(ref FieldScanContainer fieldScan);
        bool RunMagnetostrictionMeasurement(FieldScanContainer fieldScan);
        bool HandleContinuousSeqCmdEdit(ref ContinuousMeasurementScanContainer contMeas);
        bool RunContinuousMeasurement(ContinuousMeasurementScanContainer contMeas);
        bool DoesOptionHaveProjectAndSampleCellPropSet();
        bool IsMeasurementStarted();
        bool IsMeasurementFinished();
        bool AbortMeasurement();
        BaseMeasScanContainer GetDefaultsForMeasurementScan(MeasurementType measType);
        void SetHoldOffStateSoSeqContinues();
    }
}
