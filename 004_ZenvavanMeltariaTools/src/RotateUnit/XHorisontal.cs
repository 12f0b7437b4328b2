/*
 * Handles a horizontal X busbar the same way as its T counterpart. Order mirrors across the plane
 * normal to the instance X axis when IsEqualsTrueMirrorPlanes holds, and otherwise toggles
 * Neutral. Rotate chooses XHorisontal or XVertical as the next type and passes it to
 * SetNextElement. It then mirrors, and on a type change restores the earlier Neutral.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    public class XHorisontal : UnitBusbar
    {
        public XHorisontal(FamilyInstance fi) : base(fi) {
        }

        public override void Order(IRepository repo)
        {
            var transform = currentBusbar.GetTotalTransform();

            if (IsEqualsTrueMirrorPlanes(currentBusbar, transform))
            {
                var plane = Plane.CreateByNormalAndOrigin(transform.BasisX, transform.Origin);
                Mirror(currentBusbar, ref transform, plane);
            }
            else
            {
                var neutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
                var valueParam = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
                var value = neutral.AsInteger();
                // 1 becomes 0; any other value becomes 1.
                valueParam.Set(value == 1 ? 0 : 1);
            }
        }

        public override void Rotate(IRepository repo)
        {
            var transform = currentBusbar.GetTotalTransform();

            var valueNeutral = 0;
            if (IsEqualsTrueMirrorPlanes(currentBusbar, transform))
            {
                nextBusBarType = BusbarType.XHorisontal;
            }
            else
            {
                nextBusBarType = BusbarType.XVertical;
                // Read before SetNextElement so it can be written back after the mirror in the
                // branch where the type differs.
                valueNeutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).AsInteger();
            }

            SetNextElement(repo, amperage, nextBusBarType);

            // Both branches mirror across the same plane; they differ only in whether Neutral is
            // restored.
            if (nextBusBarType == currentBusbarType)
            {
                var plane = Plane.CreateByNormalAndOrigin(transform.BasisX, transform.Origin);
                Mirror(currentBusbar, ref transform, plane);
            }
            else
            {
                var plane = Plane.CreateByNormalAndOrigin(transform.BasisX, transform.Origin);
                Mirror(currentBusbar, ref transform, plane);
                currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(valueNeutral);
            }
        }
    }
}
