/*
 * Lists busbar current ratings as a data contract. Each EnumMember label is the serialized form,
 * and extra alias names share the same numbers.
 */
using System.Runtime.Serialization;

namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Rated currents in amperes. Each member's numeric value is that current, so casts to int give
    /// amperes (M_Ток holds them, and the box dialogs write raw ratings such as 250 or 630).
    /// </summary>
    [DataContract]
    public enum AmperageType
    {
        /// <summary>
        /// Changing a label changes the serialized text, so data stored with the old label would no
        /// longer map to this member.
        /// </summary>
        [EnumMember(Value = "Ток 25 А")]
        A25 = 25,
        [EnumMember(Value = "Ток 40 А")]
        A40 = 40,
        [EnumMember(Value = "Ток 63 А")]
        A63 = 63,
        [EnumMember(Value = "Ток 100 А")]
        A100 = 100,
        [EnumMember(Value = "Ток 160 А")]
        A160 = 160,
        [EnumMember(Value = "Ток 250 А")]
        A250 = 250,
        [EnumMember(Value = "Ток 400 А")]
        A400 = 400,
        [EnumMember(Value = "Ток 630 А")]
        A630 = 630,
        [EnumMember(Value = "Ток 800 А")]
        A800 = 800,
        [EnumMember(Value = "Ток 1000 А")]
        A1000 = 1000,
        [EnumMember(Value = "Ток 1250 А")]
        A1250 = 1250,
        [EnumMember(Value = "Ток 1600 А")]
        A1600 = 1600,
        [EnumMember(Value = "Ток 2000 А")]
        A2000 = 2000,
        [EnumMember(Value = "Ток 2500 А")]
        A2500 = 2500,
        [EnumMember(Value = "Ток 3200 А")]
        A3200 = 3200,
        [EnumMember(Value = "Ток 4000 А")]
        A4000 = 4000,
        [EnumMember(Value = "Ток 5000 А")]
        A5000 = 5000,
        [EnumMember(Value = "Ток 6300 А")]
        A6300 = 6300,
        [EnumMember(Value = "Ток 7500 А")]
        A7500 = 7500,
        [EnumMember(Value = "Ток 8000 А")]
        A8000 = 8000,

        /// <summary>
        /// Aliases carry no EnumMember, so they add no names to the data contract. They exist only
        /// for 250 through 7500, not for 25 to 160 or for 8000.
        /// </summary>
        A_250 = A250,
        A_400 = A400,
        A_630 = A630,
        A_800 = A800,
        A_1000 = A1000,
        A_1250 = A1250,
        A_1600 = A1600,
        A_2000 = A2000,
        A_2500 = A2500,
        A_3200 = A3200,
        A_4000 = A4000,
        A_5000 = A5000,
        A_6300 = A6300,
        A_7500 = A7500,

        /// <summary>
        /// Because values repeat, ToString on a value such as 1000 may return A1000, A_1000 or
        /// Type1000, so compare values, not names.
        /// </summary>
        Type400 = A400,
        Type800 = A800,
        Type1000 = A1000,
        Type5000 = A5000,
        Type6300 = A6300,
    }
}
