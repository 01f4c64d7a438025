/*
 * Defines the chamber commands that can be sent and the chamber states that can be reported. Each
 * member carries the text that data-contract serialization writes in place of its name. The status
 * values run 0 to 15 in declaration order, matching the hex codes noted beside them.
 */
using System.Runtime.Serialization;
using BRIRIREX;

namespace DilatometerOptionController.QDInstrumentEnums
{
    /// <summary>
    /// Members take default numbers 0 to 5 in declaration order, so reordering them changes the
    /// number each command carries.
    /// </summary>
    [DataContract]
    public enum ChamberCommand
    {
        [EnumMember(Value = "Seal")]
        Seal,
        [EnumMember(Value = "Purge and Seal")]
        PurgeAndSeal,
        [EnumMember(Value = "Vent and Seal")]
        VentAndSeal,
        [EnumMember(Value = "Pump Continuous")]
        PumpContinuous,
        [EnumMember(Value = "Vent Continuous")]
        VentContinuous,
        [EnumMember(Value = "HighVacuum")]
        HighVacuum
    };

    /// <summary>
    /// Sixteen members cover every value of a four-bit code, so casting any number from 0 to 15
    /// gives a named member; spare codes have placeholder members.
    /// </summary>
    [DataContract]
    public enum ChamberStatus
    {
        /// <summary>
        /// Zero is the unknown state, so a default ChamberStatus reads as Unknown.
        /// </summary>
        [EnumMember(Value = "Unknown")]
        ChamberUnknown, // 0x0
        [EnumMember(Value = "Purged and Sealed")]
        PurgedAndSealed,// 0x1
        [EnumMember(Value = "Vented and Sealed")]
        VentedAndSealed,// 0x2
        [EnumMember(Value = "Sealed")]
        Sealed,// 0x3
        [EnumMember(Value = "Purging")]
        Purging,// 0x4
        [EnumMember(Value = "Venting")]
        Venting,// 0x5
        [EnumMember(Value = "Pre High Vacuum")]
        PreHiVac,// 0x6
        [EnumMember(Value = "High Vacuum")]
        HighVac,// 0x7 
        [EnumMember(Value = "Pumping Continuously")]
        PumpContinuous,// 0x8
        [EnumMember(Value = "Venting Continuously")]
        VentContinuous, // 0x9
        [EnumMember(Value = "Monitoring Continuously")]
        Unused10, // 0xA
        [EnumMember(Value = "Unknown 0xB")]
        Unused11, // 0xB
        [EnumMember(Value = "Unknown 0xC")]
        Unused12, // 0xC
        [EnumMember(Value = "Unknown 0xD")]
        Unused13, // 0xD
        [EnumMember(Value = "Unknown 0xE")]
        Unused14, // 0xE
        [EnumMember(Value = "Failure")]
        ChamberFailure // 0xF
    };
}
