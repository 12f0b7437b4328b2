/*
 * Handles straight busbar runs. Order toggles the Neutral parameter, and Rotate turns the element
 * a quarter turn about its local X axis through the instance origin.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    public class StraightBusbars : UnitBusbar
    {
        public StraightBusbars(FamilyInstance fi) : base(fi){}


        /// <summary>
        ///     Порядок пофазности
        /// </summary>
        public override void Order(IRepository repo)
        {
            var neutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            var valueParam = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            // Both handles refer to the same Neutral parameter; 1 becomes 0 and any other value
            // becomes 1.
            valueParam.Set(neutral.AsInteger() == 1 ? 0 : 1);
        }


        /// <summary>
        ///     переворот шинопровода
        /// </summary>
        public override void Rotate(IRepository repo)
        {
            var transform = currentBusbar.GetTotalTransform();

            // The turn is always +π/2 about an axis that X-rotation leaves fixed, so four calls
            // return the element to its starting pose.
            ElementTransformUtils.RotateElement(doc, currentBusbar.Id, Line.CreateBound(
                transform.Origin, transform.Origin + transform.BasisX), System.Math.PI * 0.5);
        }
    }
}
