/*
 * Describes a shared parameter by Guid and name, with UserRead and Visible defaulting to 1.
 */
using System;

namespace Zenvavan.Meltaria.Tools.Model
{
    public class ME_Parameter
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public int UserRead { get; set; } = 1;
        public int Visible { get; set; } = 1;
    }
}
