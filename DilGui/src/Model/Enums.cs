/*
 * Declares enums for baseline table type and offset mode.
 */
namespace DilGui.Model
{
    public enum BaselineTableType
    {
        ThermalExpansion, Magnetostriction
    }

    public enum OffsetMode
    {
        Set, FirstDilation
    }
}
