using System.Runtime.Serialization;

namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Each value equals its IP code, so a cast to int gives the code written into the protection
    /// parameter (IP55, the family default, is 55).
    /// </summary>
    [DataContract]
    public enum ProtectionType
    {
        [EnumMember(Value = "21")]
        IP21 = 21,
        [EnumMember(Value = "31")]
        IP31 = 31,
        [EnumMember(Value = "41")]
        IP41 = 41,
        [EnumMember(Value = "54")]
        IP54 = 54,
        [EnumMember(Value = "55")]
        IP55 = 55,
        [EnumMember(Value = "66")]
        IP66 = 66,
        [EnumMember(Value = "68")]
        IP68 = 68,

        IP_54 = IP54,
        IP_55 = IP55,
        IP_66 = IP66,
        IP_68 = IP68,
    }
}
