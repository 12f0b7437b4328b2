/*
 * Plain data holders for cable tray geometry. CableData groups two horizontal trays, one vertical
 * tray, a tee with its connectors, and intersection data; IntersectionData adds curves, a curve
 * type id and an intersection point to the list of referenced horizontal tray ids.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Model
{
    class CableData
    {
        public CableTray HorisontalCable_0 { get; set; }
        public CableTray HorisontalCable_1 { get; set; }
        public CableTray VerticalCable_0 { get; set; }
        public FamilyInstance Tee { get; set; }
        /// <summary>
        /// Connector lists start empty so callers can add to them without a null check.
        /// </summary>
        public List<Connector> TeeConnectors { get; set; } = new List<Connector>();
        public List<Connector> NewHorisontalCableConnectors { get; set; } = new List<Connector>();
        public IntersectionData IntersectionData { get; set; }
    }

    class IntersectionSmallData
    {
        public List<ElementId> HorisontalCableRefElementIds { get; set; } = new List<ElementId>();
    }

    class IntersectionData : IntersectionSmallData
    {
        public Curve HorisontalCurve { get; set; }
        public Curve VerticalCurve { get; set; }
        public ElementId CurveTypeId { get; set; }
        public XYZ PointIntersection { get; set; }
    }
}
