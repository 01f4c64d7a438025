/*
 * Defines how temperature approaches its set point and the reported temperature status. Each
 * member carries the text that data-contract serialization writes in place of its name.
 */
using System.Runtime.Serialization;
using BRIRIREX;

namespace DilatometerOptionController.QDInstrumentEnums
{
    /// <summary>
    /// FastSettle is 0 and so the default approach.
    /// </summary>
    [DataContract]
    public enum TemperatureApproach
    {
        [EnumMember(Value = "Fast Settle")]
        FastSettle,
        [EnumMember(Value = "No Overshoot")]
        NoOvershoot
    };

    /// <summary>
    /// Values 0 to 15 follow declaration order, as the inline comments show. Near at 5 and Chasing
    /// at 6 share their numbers with DilatometerPIDStatus, and unused codes get placeholder
    /// members.
    /// </summary>
    [DataContract]
    public enum TemperatureStatus
    {
        /* 0*/ [EnumMember( Value = "Temperature Unknown")] TemperatureUnknown, // 0x0
        /* 1*/ [EnumMember( Value = "Stable")] Stable,// 0x1
        /* 2*/ [EnumMember( Value = "Tracking")] Tracking, // 0x2
        /* 3*/ [EnumMember( Value = "Unknown 3")] Unused3, // 0x3
        /* 4*/ [EnumMember( Value = "Unknown 4")] Unused4, // 0x4
        /* 5*/ [EnumMember( Value = "Near")] Near,// 0x5
        /* 6*/ [EnumMember( Value = "Chasing")] Chasing,// 0x6
        /* 7*/ [EnumMember( Value = "Filling" )] Filling,// 0x7
        /* 8*/ [EnumMember( Value = "Unknown 8")] Unused8, // 0x8
        /* 9*/ [EnumMember( Value = "Unknown 9")] Unused9, // 0x9
        /* 10*/ [EnumMember( Value = "Standby")] Standby, // 0xA
        /* 11*/ [EnumMember( Value = "Unknown 11")] Unused11, // 0xB
        /* 12*/ [EnumMember( Value = "Unknown 12")] Unused12, // 0xC
        /* 13*/ [EnumMember( Value = "Disabled")] Disabled, // 0xD
        /* 14*/ [EnumMember( Value = "Impedance Not Functioning")] ImpedanceNotFunction, // 0xE
        /* 15*/ [EnumMember( Value = "Failure" )] TempFailure
    };
}
