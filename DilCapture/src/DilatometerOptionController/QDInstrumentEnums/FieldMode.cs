namespace DilatometerOptionController.QDInstrumentEnums {
    /// <summary> Magnet Modes </summary>
    public enum FieldMode{Persistent,Driven}
}
