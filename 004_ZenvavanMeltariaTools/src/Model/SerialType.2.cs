namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Unassigned values, so ME_Busbar is 0 and the default.
    /// </summary>
    public enum SerialType
    {
        ME_Busbar,
        CastBusbar
    }
}
