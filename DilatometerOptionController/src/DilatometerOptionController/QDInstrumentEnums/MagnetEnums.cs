/*
 * Defines the magnet field mode, how the field approaches its set point, and the reported field
 * status. Each member carries the text that data-contract serialization writes for it.
 */
using System.Runtime.Serialization;
using BRIRIREX;

namespace DilatometerOptionController.QDInstrumentEnums
{
    /// <summary>
    /// Persistent is 0, so a default FieldMode is persistent.
    /// </summary>
    [DataContract]
    public enum FieldMode
    {
        [EnumMember(Value = "persistent")]
        Persistent,
        [EnumMember(Value = "driven")]
        Driven
    };

    [DataContract]
    public enum FieldApproach
    {
        /// <summary>
        /// Linear is 0 and so the default approach.
        /// </summary>
        [EnumMember(Value = "linear")]
        Linear,
        [EnumMember(Value = "No Overshoot")]
        NoOvershoot,
        [EnumMember(Value = "Oscillate")]
        Oscillate
    };

    /// <summary>
    /// The numbered comments give each member's value. Sixteen members span 0 to 15, so any
    /// four-bit status code maps to a member, with codes 9 to 14 kept as placeholders.
    /// </summary>
    [DataContract]
    public enum FieldStatus
    {
        /*0*/[EnumMember(Value = "Magnet Unknown")] MagnetUnknown,
        /*1*/ [EnumMember(Value = "Stable Persistent")] StablePersistent,
        /*2*/ [EnumMember(Value = "Warming Switch")] WarmingSwitch,
        /*3*/ [EnumMember(Value = "Cooling Switch")] CoolingSwitch,
        /*4*/ [EnumMember(Value = "Stable Driven")] StableDriven,
        /*5*/ [EnumMember(Value = "Iterating")] Iterating,
        /*6*/ [EnumMember(Value = "Charging")] Charging,
        /*7*/ [EnumMember(Value = "Discharging")] Discharging,
        /*8*/ [EnumMember(Value = "Current Error")] CurrentError,
        /*9*/ [EnumMember(Value = "Unknown 9")] Unused9,
        /*10*/ [EnumMember(Value = "Unknown 10")] Unused10,
        /*11*/ [EnumMember(Value = "Unknown 11")] Unused11,
        /*12*/ [EnumMember(Value = "Unknown 12")] Unused12,
        /*13*/ [EnumMember(Value = "Unknown 13")] Unused13,
        /*14*/ [EnumMember(Value = "Unknown 14")] Unused14,
        /*15*/ [EnumMember(Value = "Magnet Failure")] MagnetFailure
    };
}
