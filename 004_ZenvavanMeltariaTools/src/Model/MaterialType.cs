/*
 * Busbar material with two values, serialized as "0" and "1"; the three aliases map onto them.
 */
using System.Runtime.Serialization;

namespace Zenvavan.Meltaria.Tools.Model
{
    [DataContract]
    public enum MaterialType
    {
        [EnumMember(Value = "0")]
        Aluminium = 0,
        [EnumMember(Value = "1")]
        Copper = 1,

        Aluminum = Aluminium,
        Алюминиевый = Aluminium,
        Каштановый = Copper,
    }
}
