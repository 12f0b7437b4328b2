/*
 * Lists configuration variants, serialized by EnumMember labels such as "3+1".
 */
using System.Runtime.Serialization;

namespace Zenvavan.Meltaria.Tools.Model
{
    [DataContract]
    public enum ConfigType
    {
        [EnumMember(Value = "3+0")]
        _30 = 30,
        [EnumMember(Value = "3+1")]
        _31 = 31,
        [EnumMember(Value = "3+2")]
        _32 = 32,
        /// <summary>
        /// The value is 40, not 4; only the label reads 4.
        /// </summary>
        [EnumMember(Value = "4")]
        _4 = 40,
        [EnumMember(Value = "4+2")]
        _44 = 44,
        [EnumMember(Value = "4+1")]
        _41 = 41,

        /// <summary>
        /// The first variant under another name.
        /// </summary>
        A = _30,
    }
}
