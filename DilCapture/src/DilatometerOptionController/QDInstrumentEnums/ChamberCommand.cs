namespace DilatometerOptionController.QDInstrumentEnums {
    /// <summary> An enum for setting / issuing commands to cryostat </summary>
    public enum ChamberCommand{
        /// <summary>
        /// Implicit values 0 to 5 follow declaration order, so inserting a member shifts every
        /// later code.
        /// </summary>
        Seal = 0, //- If State is 1(Purged and Sealed), 2(Vented and Sealed), 5(High Vacuum), go to 3 (Sealed)
        PurgeAndSeal, // - Go to state 1 (PurgedAndSealed)
        VentAndSeal, // - Go to state 2 (VentedAndSealed)
        PumpContinuous, // - Go to state 8 (PumpContinuous)
        VentContinuous, // - Go to state 9 (VentContinuous)
        HighVacuum //- Go to state 5 (High Vacuum)
    }

    /// <summary> An enum for information about the cryostat </summary>
    public enum ChamberStatus
    {
        ChamberUnknown = 0,
        PurgedAndSealed = 1,
        VentedAndSealed = 2,
        Sealed = 3,
        Purging = 4,
        Venting = 5,
        PreHiVac = 6,
        HighVac = 7,
        PumpContinuous = 8,
        VentContinuous = 9,
        Unused10 = 10,
        Unused11 = 11,
        Unused12 = 12,
        Unused13 = 13,
        Unused14 = 14,
        ChamberFailure = 15
    }
}
