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
    }
}
