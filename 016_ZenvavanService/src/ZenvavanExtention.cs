/*
 * Extension helpers for Revit code: turning a picked face reference into a plane, listing
 * connectors in Id order, reading location curves, comparing points within a tolerance and adding
 * many items to a collection, with several members passing straight through to Util.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvavan.Service
{
    public static class ZenvavanExtention
    {
        public static Plane GetPlaneFromRefFace(this Document doc, Reference face)
        {
            var h = doc.GetElement(face.ElementId);
            if (h != null)
            {
                var go = h.GetGeometryObjectFromReference(face);
                var planarface = go as PlanarFace;
                var geomElement = h.get_Geometry(new Options());
                Transform c = null;
                // The loop overwrites the transform on each GeometryInstance, so the one from the
                // last instance is used to move the face normal and origin into model coordinates.
                foreach (GeometryObject geomInst in geomElement)
                {
                    GeometryInstance gi = geomInst as GeometryInstance;
                    if (null != gi)
                    {
                        c = gi.Transform;
                    }
                }
                if (planarface != null)
                {
                    Plane plane = null;
                    if (c != null)
                    {
                        plane = Plane.CreateByNormalAndOrigin(c.OfVector(planarface.FaceNormal), c.OfPoint(planarface.Origin));
                    }
                    else
                    {
                        plane = Plane.CreateByNormalAndOrigin(planarface.FaceNormal, planarface.Origin);
                    }
                    return plane;
                }
            }
            // Null results when the referenced element is not found or the referenced geometry is
            // not a planar face.
            return null;
        }
        public static List<Connector> GetConnectors(this ConnectorManager cm)
        {
            var list = new List<Connector>();
            foreach (Connector conn in cm.Connectors)
            {
                list.Add(conn);
            }
            // Sorting by Id gives a stable order, e.g. connectors with Ids 2, 0, 1 come back as 0,
            // 1, 2.
            return list.OrderBy(x => x.Id).ToList();
        }
        public static List<Connector> GetConnectors(this Element element)
        {
            return Util.GetConnectors(element);
        }
        public static Element GetReferenceOfConnector(this Connector connector)
        {
            return Util.GetReferenceOfConnector(connector);
        }
        public static double MmToFoot(this double mm)
        {
            return Util.MmToFoot(mm);
        }
        /// <summary>
        /// The elements the user has selected before the command started.
        /// </summary>
        public static List<Element> GetSelection2(this Selection selection, Document doc)
        {
            // Ids for which GetElement returns null are dropped rather than returned as null
            // entries.
            return selection.GetElementIds().Select(doc.GetElement).Where(e => e != null).ToList();
        }
        public static Curve GetCurve(this Element element)
        {
            // Yields null when the element's location is not a curve.
            return (element.Location as LocationCurve)?.Curve;
        }
        public static bool EqualsTo(this XYZ point, XYZ xyz)
        {
            // Each coordinate must differ by less than 0.0000001, e.g. (1, 2, 3) and (1, 2,
            // 3.00000005) count as equal.
            if (Math.Abs(point.X - xyz.X) < 0.0000001 && Math.Abs(point.Y - xyz.Y) < 0.0000001 && Math.Abs(point.Z - xyz.Z) < 0.0000001)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static void AddRange<T>(this ICollection<T> destination, IEnumerable<T> source)
        {
            // A List uses its own AddRange, while any other collection receives the items one at a
            // time through Add.
            var list = destination as List<T>;
            if (list != null)
            {
                list.AddRange(source);
            }
            else
            {
                foreach (var item in source)
                {
                    destination.Add(item);
                }
            }
        }
    }
}
