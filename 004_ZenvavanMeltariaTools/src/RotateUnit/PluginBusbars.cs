/*
 * Flips a plug-in busbar by a quarter turn (π/2) about a line through the instance origin along
 * its own X axis; Order makes no change.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    public class PluginBusbars : UnitBusbar
    {
        public PluginBusbars(FamilyInstance fi) : base(fi) {}


        /// <summary>
        ///     Порядок пофазности
        /// </summary>
        public override void Order(IRepository repo){}

        /// <summary>
        ///     переворот шинопровода
        /// </summary>
        public override void Rotate(IRepository repo)
        {
            var transform = currentBusbar.GetTotalTransform();

            // The axis runs one unit from the origin along BasisX, so its direction follows the
            // instance's current orientation.
            var axis = Line.CreateBound(
                transform.Origin, transform.Origin + transform.BasisX);
            ElementTransformUtils.RotateElement(doc, currentBusbar.Id, axis, System.Math.PI * 0.5);
        }
    }
}
