/*
 * Holds a vector, a point and a model curve together as one record.
 */
using Autodesk.Revit.DB;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Model
{
    using Zenvavan.Meltaria.Tools.Model;

    class VectorBusbar
    {
        public Vector Vector { get; set; }
        public XYZ Point { get; set; }
        public ModelCurve ModelCurve { get; set; }
    }
}
