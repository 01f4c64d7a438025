namespace DilatometerOptionController.QDInstrumentEnums {
    /// <summary> An enum for information about the magnet </summary>
    public enum FieldStatus{
        /// <summary>
        /// Implicit values run 0 to 15; the Unused members keep MagnetFailure at 15.
        /// </summary>
        MagnetUnknown = 0,
        StablePersistent,
        WarmingSwitch,
        CoolingSwitch,
        StableDriven,
        Iterating,
        Charging,
        Discharging,
        CurrentError,
        Unused9,
        Unused10,
        Unused11,
        Unused12,
        Unused13,
        Unused14,
        MagnetFailure
    }
}
