/*
 * Each property passes its own name to Get through CallerMemberName, so a picture needs only a
 * property named like its embedded file. Every read builds a new Bitmap and nothing is cached, so
 * callers that read one picture twice get two separate objects.
 */
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Zenvavan.Meltaria.Tools.BusbarSet.Properties
{
    /// <summary>
    /// The pictures of the picker tiles: Images/NAME.png, embedded as
    /// Zenvavan.Meltaria.Tools.BusbarSet.Properties.NAME.png, is returned by the member NAME.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap IP55toIP68 => Get();
        internal static Bitmap a_h => Get();
        internal static Bitmap a_h_d => Get();
        internal static Bitmap a_kombi_l => Get();
        internal static Bitmap a_kombi_r => Get();
        internal static Bitmap a_t_h => Get();
        internal static Bitmap a_x_h => Get();
        internal static Bitmap a_z_h => Get();
        internal static Bitmap blockSekcionirovaniya => Get();
        internal static Bitmap boxIn => Get();
        internal static Bitmap boxOn => Get();
        internal static Bitmap compensation => Get();
        internal static Bitmap coverFlange => Get();
        internal static Bitmap coverTransformer => Get();
        internal static Bitmap flange => Get();
        internal static Bitmap flange_h => Get();
        internal static Bitmap flange_v => Get();
        internal static Bitmap inputT1 => Get();
        internal static Bitmap inputT2 => Get();
        internal static Bitmap kabVvod => Get();
        internal static Bitmap plugin1 => Get();
        internal static Bitmap plugin1_1 => Get();
        internal static Bitmap plugin2 => Get();
        internal static Bitmap plugin2_2 => Get();
        internal static Bitmap plugin3 => Get();
        internal static Bitmap plugin3_3 => Get();
        internal static Bitmap plugin4 => Get();
        internal static Bitmap plugin4_4 => Get();
        internal static Bitmap reducer => Get();
        internal static Bitmap transNeutral => Get();
        internal static Bitmap transPhase => Get();
        internal static Bitmap transRegular => Get();

        /// <summary>
        /// The compiler fills name with the calling member's name; a method calling Get() would
        /// pass its own name.
        /// </summary>
        private static Bitmap Get([CallerMemberName] string name = null)
        {
            // For a_h this reads Zenvavan.Meltaria.Tools.BusbarSet.Properties.a_h.png; the lookup
            // is case-sensitive, and a name with no resource gives a null stream, which makes the
            // Bitmap constructor throw.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Zenvavan.Meltaria.Tools.BusbarSet.Properties." + name + ".png"));
        }
    }
}
