namespace DilGui.Model.DataContainers
{
    /// <summary>
    /// An enum type that specifiies the type of baseline table
    /// </summary>
    public enum BaselineType
    {
        /// <summary>
        /// ThermalExpansion is value 0, so an unset BaselineType reads as ThermalExpansion.
        /// </summary>
        ThermalExpansion, Magnetostriction
    }
}
