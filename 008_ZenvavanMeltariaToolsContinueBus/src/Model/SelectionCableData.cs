/*
 * Carries the selected element and its line through the command: SelWidth and SelHeight size the
 * rotation, while OldWidth and OldHeight restore a selected cable tray afterward.
 */
using Autodesk.Revit.DB;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Model
{
    using Zenvavan.Meltaria.Tools.Model;

    class SelectionCableData
    {
        public string NameLine { get; set; }
        public Element SelectionElement { get; set; }
        public double? SelWidth { get; set; }
        public double? SelHeight { get; set; }

        public double? OldWidth { get; set; }

        public double? OldHeight { get; set; }
        public BusbarLine SelectionBusbar { get; set; }
    }
}
