/*
 * Declares option enums for acquisition, test outcome, field and temperature approach, magnet mode
 * and measurement action.
 */
namespace DilGui.Model.DataContainers
{
    public enum AcquisitionMode
    {
        /// <summary>
        /// Values start at 1, so a default-initialised AcquisitionMode is 0, which matches no named
        /// member.
        /// </summary>
        Coarse = 1, Standard = 2
    }

    public enum Disposition
    {
        pass, warning, fail
    }

    public enum FieldApproachType
    {
        Linear, NoOShoot, Oscillate
    }

    public enum MagnetMode
    {
        Persistent, Driven
    }

    public enum MeasureAction
    {
        Stop, Start
    }

    public enum TempApproachType
    {
        FastSettle, NoOShoot
    }
}
