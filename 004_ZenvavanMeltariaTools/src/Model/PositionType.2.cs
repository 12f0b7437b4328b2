namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Unassigned values, so Edge is 0 and the default.
    /// </summary>
    public enum PositionType
    {
        Edge,
        Flat
    }
}
