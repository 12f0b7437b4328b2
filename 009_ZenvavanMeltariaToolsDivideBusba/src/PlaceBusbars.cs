/*
 * Lays busbar segments end to end, starting at the first cable connector and running toward the
 * second. Each segment's location point is put at its midpoint. The distance starts at half the
 * first length, and each later segment adds half the previous length plus half its own.
 * PlaceBusbars2 moves the given instance and creates the others by copying it in place and
 * switching each copy to its type. PlaceBusbars moves instances it is given instead. Both return
 * instances in length order, with the given instance first.
 */
using static Zenvavan.CachedDocs;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using Zenvavan.Meltaria.Tools.Model;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using static Autodesk.Revit.UI.Selection.Selection;

namespace Zenvavan.Meltaria.Tools.DivideBusbar.Cmd
{
    /// <summary>
    /// The types and lengths must line up one to one. The loop runs over the types, so lengths
    /// needs at least as many entries.
    /// </summary>
    internal class PlaceBusbars2 : IOperation<IEnumerable<FamilyInstance>>
    {
        private readonly IEnumerable<Connector> cableCons;
        private readonly FamilyInstance fi;
        private readonly IEnumerable<ElementType> types;
        private readonly IEnumerable<double> lenghts;
        public PlaceBusbars2(IEnumerable<Connector> cableCons, FamilyInstance fi, IEnumerable<ElementType> types, IEnumerable<double> lenghts)
        {
            this.cableCons = cableCons;
            this.fi = fi;
            this.types = types;
            this.lenghts = lenghts;
        }
        public Status Set(out IEnumerable<FamilyInstance> instances)
        {
            List<FamilyInstance> fis = new List<FamilyInstance>();
            XYZ startOriginPoint = cableCons.ElementAt(0).Origin;
            // Only connectors 0 and 1 set the start point and direction, so at least two
            // connectors are needed.
            XYZ normal = (cableCons.ElementAt(1).Origin - startOriginPoint).Normalize();
            double distance = lenghts.ElementAt(0) * 0.5;
            XYZ p = startOriginPoint + normal * distance;
            var fiLocPoint = fi.Location as LocationPoint;
            fiLocPoint.Point = p;
            // The given instance is switched to the first type after it is moved.
            fi.ChangeTypeId(types.ElementAt(0).Id);
            fis.Add(fi);
            Document doc = fi.Document;
            if (types.Count() > 1)
            {
                for (int i = 1; types.Count() > i; i++)
                {
                    // Example with lengths 3000, 2000 and 1300 mm: the midpoints fall at 1500,
                    // 4000 and 5650 mm from the start, so the last segment ends at 6300 mm.
                    distance += (lenghts.ElementAt(i - 1) * 0.5) + (lenghts.ElementAt(i) * 0.5);
                    p = startOriginPoint + normal * distance;
                    // Copying with a zero offset creates the copy on top of the original. It is
                    // then moved and given its own type.
                    var copyId = ElementTransformUtils.CopyElement(doc, fi.Id, XYZ.Zero).LastOrDefault();
                    var newFi = doc.GetElement(copyId) as FamilyInstance;
                    var nfiLocPoint = newFi.Location as LocationPoint;
                    nfiLocPoint.Point = p;
                    newFi.ChangeTypeId(types.ElementAt(i).Id);
                    fis.Add(newFi);
                }
                
                
            }
            instances = fis;
            return Status.Run();
        }
    }

    internal class PlaceBusbars : IOperation<IEnumerable<FamilyInstance>>
    {
        private readonly IEnumerable<Connector> cableCons;
        private readonly FamilyInstance fi;
        private readonly IEnumerable<FamilyInstance> instns;
        private readonly IEnumerable<double> lenghts;
        public PlaceBusbars(IEnumerable<Connector> cableCons, FamilyInstance fi, IEnumerable<FamilyInstance> instns, IEnumerable<double> lenghts)
        {
            this.cableCons = cableCons;
            this.fi = fi;
            this.instns = instns;
            this.lenghts = lenghts;
        }
        /// <summary>
        /// Index 0 of instns is never read. The given instance is placed at position 0, matching
        /// GetBusbars, which puts the original first.
        /// </summary>
        public Status Set(out IEnumerable<FamilyInstance> instances)
        {
            List<FamilyInstance> fis = new List<FamilyInstance>();
            XYZ startOriginPoint = cableCons.ElementAt(0).Origin;
            XYZ normal = (cableCons.ElementAt(1).Origin - startOriginPoint).Normalize();
            double distance = lenghts.ElementAt(0) * 0.5;
            XYZ p = startOriginPoint + normal * distance;
            var fiLocPoint = fi.Location as LocationPoint;
            fiLocPoint.Point = p;
            fis.Add(fi);
            if (instns.Count() > 1)
            {
                for (int i = 1; instns.Count() > i; i++)
                {
                    distance += (lenghts.ElementAt(i - 1) * 0.5) + (lenghts.ElementAt(i) * 0.5);
                    p = startOriginPoint + normal * distance;
                    var newFi = instns.ElementAt(i);
                    var nfiLocPoint = newFi.Location as LocationPoint;
                    nfiLocPoint.Point = p;
                    fis.Add(newFi);
                }
            }
            instances = fis;
            return Status.Run();
        }
    }
}
