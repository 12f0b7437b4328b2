using System.Runtime.Serialization;

namespace Zenvavan.Meltaria.Tools.Model
{
    [DataContract]
    public enum ProtectionType
    {
        /// <summary>
        /// The integer value is written straight into the protection parameter.
        /// </summary>
        [EnumMember(Value = "0")]
        IP21 = 0,
        [EnumMember(Value = "1")]
        IP31 = 1,
        [EnumMember(Value = "2")]
        IP41 = 2,
        [EnumMember(Value = "3")]
        IP54 = 3,
    }
}
