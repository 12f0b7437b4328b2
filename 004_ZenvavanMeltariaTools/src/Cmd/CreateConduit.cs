/*
 * Creates a cable tray of the given type between two points, sets its width and height, and hands
 * the new tray back through the out parameter. The level comes from the document, not from the
 * caller.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class CreateConduit : IOperation<CableTray>
    {
        private readonly Documents docs;
        private readonly CableTrayType conduitType;
        private double width;
        private readonly double height;
        private readonly XYZ start;
        private readonly XYZ end;

        public CreateConduit(Documents docs, CableTrayType conduitType, double width, double height, XYZ start, XYZ end)
        {
            this.docs = docs;
            this.conduitType = conduitType;
            this.width = width;
            this.height = height;
            this.start = start;
            this.end = end;
        }

        public Status Set(out CableTray id)
        {
            // First throws if the document has no levels, and the level it takes is whichever one
            // the collector yields first.
            var level = new FilteredElementCollector(docs.Doc).OfClass(typeof(Level)).ToElements().First();
            var tray = CableTray.Create(docs.Doc, conduitType.Id, start, end, level.Id);
            // Width and height override the type's sizes and are given in Revit internal units.
            tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(width);
            tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(height);

            id = tray;
            return Status.Run();
        }
    }
}
