/*
 * Groups an origin point with a direction and an up direction, all as Revit XYZ values.
 */
using Autodesk.Revit.DB;

namespace Zenvavan.Meltaria.Tools.Model
{
    public class Vector
    {
        public XYZ Origin { get; set; }
        public XYZ Direction { get; set; }
        public XYZ UpDirection { get; set; }
    }
}
