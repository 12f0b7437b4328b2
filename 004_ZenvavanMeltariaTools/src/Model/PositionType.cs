using System.Runtime.Serialization;

namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Values 0 to 5 are stored as strings; keep existing numbers when adding members.
    /// </summary>
    [DataContract]
    public enum PositionType
    {
        [EnumMember(Value = "0")]
        Vertical = 0,
        [EnumMember(Value = "1")]
        Horizontal = 1,
        [EnumMember(Value = "2")]
        InCorner = 2,
        [EnumMember(Value = "3")]
        OutCorner = 3,
        [EnumMember(Value = "4")]
        InUp = 4,
        [EnumMember(Value = "5")]
        InDown = 5,

        /// <summary>
        /// On edge and flat (плашмя) are the vertical and horizontal positions.
        /// </summary>
        Edge = Vertical,
        Flat = Horizontal,
        Плашмя = Horizontal,
    }
}
