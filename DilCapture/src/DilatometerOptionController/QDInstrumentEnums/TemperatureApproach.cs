namespace DilatometerOptionController.QDInstrumentEnums {
    /// <summary> Temperature Approach Modes </summary>
    public enum TemperatureApproach{FastSettle,NoOvershoot}
}
