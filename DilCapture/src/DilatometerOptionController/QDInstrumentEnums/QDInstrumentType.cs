namespace DilatometerOptionController.QDInstrumentEnums {
    /// <summary> An enum for identifying the type of QD platform in use </summary>
    public enum QDInstrumentType{
        /// <summary>
        /// Implicit values 0 to 3 follow declaration order.
        /// </summary>
        PPMS, 
        VersaLab, 
        DynaCool, 
        SVSM //- future-proofing
    }
}
