/*
 * Draws a full circle of the given radius as a detail curve in the active view, centred on the
 * given point. The constructor captures the active document once, and each CreateDetailArc call
 * builds the geometry and then commits it in its own transaction.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace Zenvavan.Service
{
    public class Creator
    {
        private UIApplication app;
        private Document doc;
        public Creator(UIApplication app)
        {
            this.app = app;
            this.doc = app.ActiveUIDocument.Document;
        }

        public DetailArc CreateDetailArc(XYZ point, double radius)
        {
            DetailArc arc;

            Line line1 = Line.CreateBound(point, new XYZ(point.X, point.Y + 0.5, point.Z));
            Line line2 = Line.CreateBound(point, new XYZ(point.X + 0.5, point.Y, point.Z));
            // The two bound lines start at the point and run along +Y and +X, so the plane passes
            // horizontally through the point with those directions as its basis.
            Plane myPlane = Plane.CreateByOriginAndBasis(line1.Origin, line1.Direction, line2.Direction);
            double start = 0.0;
            double end = 2 * Math.PI;
            // A start angle of 0 and an end angle of 2π make the arc a complete turn.
            Arc geomArc = Arc.Create(myPlane, radius, start, end);
            using (Transaction t = new Transaction(doc))
            {
                t.Start("Create arc");
                // Create a DetailArc in the active document 
                arc = doc.Create.NewDetailCurve(this.app.ActiveUIDocument.ActiveView, geomArc) as DetailArc;
                t.Commit();
            }

            return arc;
        }
    }
}
