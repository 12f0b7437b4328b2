using System.Runtime.Serialization;

namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Each value equals its IP code, so a cast to int gives the code written into the protection
    /// parameter (IP55, the family default, is 55). The non-cast series offers IP54 to IP66 and the
    /// cast series IP68 only, so the second non-IP68 member, the dialog's default, is IP55.
    /// </summary>
    [DataContract]
    public enum ProtectionType
    {
        [EnumMember(Value = "54")]
        IP54 = 54,
        [EnumMember(Value = "55")]
        IP55 = 55,
        [EnumMember(Value = "66")]
        IP66 = 66,
        [EnumMember(Value = "68")]
        IP68 = 68,
    }
}
