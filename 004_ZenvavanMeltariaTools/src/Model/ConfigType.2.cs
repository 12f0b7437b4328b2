namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Only one variant exists, so A is both the first and the default value 0.
    /// </summary>
    public enum ConfigType
    {
        A
    }
}
