/*
 * Names the two offset modes, set and first_dilation, each serialized under the same lowercase
 * text.
 */
using System.Runtime.Serialization;

namespace DilatometerOptionController.Records
{
    [DataContract]
    public enum OffsetMode
    {
        [EnumMember(Value = "set")]
        set,
        [EnumMember(Value = "first_dilation")]
        first_dilation
    }
}
