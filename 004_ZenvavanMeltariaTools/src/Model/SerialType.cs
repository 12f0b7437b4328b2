using System.Runtime.Serialization;

namespace Zenvavan.Meltaria.Tools.Model
{
    [DataContract]
    public enum SerialType
    {
        /// <summary>
        /// Stored as its string value; SetParametersToBusbar tests this member to set the cast
        /// flag.
        /// </summary>
        [EnumMember(Value = "0")]
        AluminiumBusbar = 0,
        [EnumMember(Value = "1")]
        CastBusbar = 1,

        /// <summary>
        /// The non-cast series (125 mm, IP54 to IP66) and the cast series (120 mm, IP68 only)
        /// under the other names the tools use.
        /// </summary>
        ME_Busbar = AluminiumBusbar,
        Type800 = AluminiumBusbar,
        Serial55 = AluminiumBusbar,
        Cast = CastBusbar,
        Type1000 = CastBusbar,
        M90 = CastBusbar,
        _120 = CastBusbar,

        /// <summary>
        /// Divided into 4000 mm sections instead of 3000 mm. No line of the code ties it to either
        /// series, so it takes a value of its own.
        /// </summary>
        Moveis = 2,
    }
}
