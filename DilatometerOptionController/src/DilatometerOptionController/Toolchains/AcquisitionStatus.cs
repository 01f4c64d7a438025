/*
 * Holds one status reading from the capture process: acquisition and pipeline states default to
 * unknown, and timestamp -1.0 marks a reading without a time, which WidgetComm.GetStatus keeps
 * polling past.
 */
namespace DilatometerOptionController.Toolchains {
    public class AcquisitionStatus {
        public AcquisitionStatus.CaptureStatus pipelineStatus = AcquisitionStatus.CaptureStatus.unknown;
        public AcquisitionStatus.CaptureStatus status = AcquisitionStatus.CaptureStatus.unknown;
        public double timestamp = -1.0;

        public enum CaptureStatus {
            starting_up,
            tracking,
            lagging,
            running,
            paused,
            pending,
            complete,
            idle,
            unknown
        }
    }
}
