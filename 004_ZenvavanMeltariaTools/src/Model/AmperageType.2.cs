using Zenvavan.Meltaria.Tools.Properties;

namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Rated currents in amperes. Each member's numeric value is that current, so casts to int give
    /// amperes.
    /// </summary>
    public enum AmperageType
    {
        A_250 = 250,
        A_400 = 400,
        A_630 = 630,
        A_800 = 800,
        A_1000 = 1000,
        A_1250 = 1250,
        A_1600 = 1600,
        A_2000 = 2000,
        A_2500 = 2500,
        A_3200 = 3200,
        A_4000 = 4000,
        A_5000 = 5000,
        A_6300 = 6300,
        A_7500 = 7500
    }
}
