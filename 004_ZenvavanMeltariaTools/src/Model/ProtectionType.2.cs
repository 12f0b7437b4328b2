namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Each value equals its IP code, so a cast to int gives 54, 55, 66 or 68;
    /// default(ProtectionType) is 0, which names no member.
    /// </summary>
    public enum ProtectionType
    {
        IP_54 = 54,
        IP_55 = 55,
        IP_66 = 66,
        IP_68 = 68
    }
}
