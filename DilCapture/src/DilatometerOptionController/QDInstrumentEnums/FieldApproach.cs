namespace DilatometerOptionController.QDInstrumentEnums {
    /// <summary> Magnet approach modes </summary>
    public enum FieldApproach{Linear,NoOvershoot, Oscillate}
}
