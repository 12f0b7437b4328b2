/*
 * Finds the first cable in the list whose location curve crosses the given cable's curve at a
 * single point. It records that point, both curves as bound lines, and the crossed cable's type.
 * It also saves the ids of the elements connected to the crossed cable, so replacements can be
 * reconnected later, and then deletes both cables.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using static Zenvavan.CachedDocs;

using Zenvavan.Meltaria.Tools.ContinueBusbar.Model;

using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd
{
    internal class GetIntersectionData : IOperation<IntersectionData>
    {
        #region Constructors & Fields
        private readonly Documents docs;
        private readonly IList<Element> cables;
        private readonly Element cable;
        public GetIntersectionData(Documents docs, IList<Element> cables, Element cable)
        {
            this.docs = docs;
            this.cables = cables;
            this.cable = cable;
        }
        #endregion
        #region Override methods
        public Status Set(out IntersectionData param)
        {
            var sCurve = (cable.Location as LocationCurve).Curve;
            var isVisible = false;
            var data = new IntersectionData();
            Element elem = null;
            foreach (var c in cables)
            {
                // Once a crossing has been recorded, the flag ends the loop, so any later crossing
                // cables are ignored.
                if (isVisible)
                {
                    break;
                }
                var curve = (c.Location as LocationCurve).Curve;
                // Only an Overlap result with exactly one intersection point counts; coincident
                // segments or results with several points are passed over.
                var i = sCurve.Intersect(curve, out var intersectionResultArray);
                if (i == SetComparisonResult.Overlap)
                {
                    if (intersectionResultArray != null && intersectionResultArray.Size == 1)
                    {
                        elem = c;
                        data.PointIntersection = intersectionResultArray[0].XYZPoint;
                        // Lines are rebuilt between the curve endpoints, so a curved location
                        // becomes its straight chord.
                        data.HorisontalCurve = Line.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1));
                        data.VerticalCurve = Line.CreateBound(sCurve.GetEndPoint(0), sCurve.GetEndPoint(1));
                        data.CurveTypeId = c.GetTypeId();
                        isVisible = true;
                    }
                }
            }
            // When nothing crossed, elem is still null: the step fails and deletes nothing.
            if (elem == null)
            {
                param = null;
                return Status.Failed();
            }
            // Connector references must be read before the deletes below, because afterward they
            // no longer exist.
            foreach (Connector e in Util.GetConnectors(elem))
            {
                var eElem = Util.GetReferenceOfConnector(e);
                if (eElem != null)
                {
                    data.HorisontalCableRefElementIds.Add(eElem.Id);
                }
            }
            docs.Doc.Delete(elem.Id);
            docs.Doc.Delete(cable.Id);
            param = data;
            return Status.Run();
        }
        #endregion
    }
}
