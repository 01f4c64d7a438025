/*
 * Declares a measurement that can be started, ended, cancelled or aborted and asked for its status
 * and type. It also declares a factory visitor whose Visit overloads take temperature scan, field
 * scan or continuous parameters, with Create returning the IMeasure.
 */
using DilCapture.Interfaces;
using DilatometerOptionController.IO.Project;
using DilatometerOptionController.Records;
using System;

namespace DilatometerOptionController.Measurement
{
    interface IMeasure
    {
        MeasureParamsBase baseParms { get; }
        void StartMeasure();
        void EndMeasure();
        bool IsCaptureRunning();
        void CancelMeasure();
        void StartDilationLog();
        MeasureStatus GetStatus();
        Type GetMeasureType();
        void AbortMeasure();
    }   // measure

    interface IMeasurementFactoryVisitor
    {
        IMeasure Create();
        void Visit( TempScanParams parms);
        void Visit( FieldScanParams parms);
        void Visit( ContinuousMeasureParams parms);
    }
}
