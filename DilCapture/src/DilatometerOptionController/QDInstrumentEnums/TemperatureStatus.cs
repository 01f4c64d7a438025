namespace DilatometerOptionController.QDInstrumentEnums {
    /// <summary> An enum for information about the sample temperature </summary>
    public enum TemperatureStatus{
        /// <summary>
        /// The Unused members hold positions so TempFailure stays at 15.
        /// </summary>
        TemperatureUnknown = 0,
        Stable,
        Tracking,
        Unused3,
        Unused4,
        Near,
        Chasing,
        Filling,
        Unused8,
        Unused9,
        Standby,
        Unused11,
        Unused12,
        Disabled,
        ImpedanceNotFunction,
        TempFailure
    }
}
