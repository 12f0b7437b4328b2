namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Unassigned values, so Aluminum is 0 and the default.
    /// </summary>
    public enum MaterialType
    {
        Aluminum,
        Copper
    }
}
