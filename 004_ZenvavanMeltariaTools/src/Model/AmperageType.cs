using System.Runtime.Serialization;

namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Codes are not amperes: up to 800 A they are 1000 plus the current, from 1000 A on 1000 plus
    /// a larger offset, so convert through the member, never by arithmetic.
    /// </summary>
    [DataContract]
    public enum AmperageType
    {
        [EnumMember(Value = "Ток 25 А")]
        A25 = 1025,
        [EnumMember(Value = "Ток 40 А")]
        A40 = 1040,
        [EnumMember(Value = "Ток 63 А")]
        A63 = 1063,
        [EnumMember(Value = "Ток 100 А")]
        A100 = 1100,
        [EnumMember(Value = "Ток 160 А")]
        A160 = 1160,
        [EnumMember(Value = "Ток 250 А")]
        A250 = 1250,
        [EnumMember(Value = "Ток 400 А")]
        A400 = 1400,
        [EnumMember(Value = "Ток 630 А")]
        A630 = 1630,
        [EnumMember(Value = "Ток 800 А")]
        A800 = 1800,
        /// <summary>
        /// Code 2000 means 1000 A, not 2000 A.
        /// </summary>
        [EnumMember(Value = "Ток 1000 А")]
        A1000 = 2000,
        [EnumMember(Value = "Ток 1250 А")]
        A1250 = 2250,
        [EnumMember(Value = "Ток 1600 А")]
        A1600 = 2600,
        [EnumMember(Value = "Ток 2000 А")]
        A2000 = 3000,
        [EnumMember(Value = "Ток 2500 А")]
        A2500 = 3500,
        [EnumMember(Value = "Ток 3200 А")]
        A3200 = 4200,
        [EnumMember(Value = "Ток 4000 А")]
        A4000 = 5000,
        [EnumMember(Value = "Ток 5000 А")]
        A5000 = 6000,
        [EnumMember(Value = "Ток 6300 А")]
        A6300 = 7300,
        [EnumMember(Value = "Ток 8000 А")]
        A8000 = 9000,
    }
}
