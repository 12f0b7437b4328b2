/*
 * Handles a horizontal T busbar. Order and Rotate both branch on IsEqualsTrueMirrorPlanes for the
 * current transform. Order either mirrors across the plane through the instance origin normal to
 * its X axis, or toggles Neutral. Rotate picks the next busbar type and hands it to
 * SetNextElement. It then mirrors, carrying Neutral across when the type changes.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    public class THorisontal : UnitBusbar
    {
        #region constructor

        public THorisontal(FamilyInstance fi) : base(fi) { }

        #endregion

        #region public and override method

        /// <summary>
        ///     Порядок пофазности
        /// </summary>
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


        /// <summary>
        ///     переворот шинопровода
        /// </summary>
        public override void Rotate(IRepository repo)
        {
            var transform = currentBusbar.GetTotalTransform();

            // Defaults to 0 and is read from the element only on the TVertical path, the only path
            // that writes it back.
            var valueNeutral = 0;
            if (IsEqualsTrueMirrorPlanes(currentBusbar, transform))
            {
                nextBusBarType = BusbarType.THorisontal;
            }
            else
            {
                nextBusBarType = BusbarType.TVertical;
                valueNeutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).AsInteger();
            }

            // The transform was read before this call, so the mirror plane below uses the pose
            // from before SetNextElement.
            SetNextElement(repo, amperage, nextBusBarType);

            if (nextBusBarType == currentBusbarType)
            {
                var plane = Plane.CreateByNormalAndOrigin(transform.BasisX, transform.Origin);
                Mirror(currentBusbar, ref transform, plane);
            }
            else
            {
                var plane = Plane.CreateByNormalAndOrigin(transform.BasisX, transform.Origin);
                Mirror(currentBusbar, ref transform, plane);
                // Restores the Neutral value read before SetNextElement, so a saved 1 is written
                // back as 1 after the mirror.
                currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(valueNeutral);
            }
        }

        #endregion
    }
}
