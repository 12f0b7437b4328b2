/*
 * Creates a cable tray of a given type between two points on the first level found, sets its
 * offset where the parameter is writable, and writes the width value into both the width and
 * height parameters.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.JoinBusbar.Cmd
{
    public class CreateCableTray : IOperation<CableTray>
    {
        private readonly CachedDocs.Documents docs;
        private readonly CableTrayType conduitType;
        private double width;
        private readonly double offset;
        private readonly XYZ start;
        private readonly XYZ end;

        public CreateCableTray(CachedDocs.Documents docs, CableTrayType conduitType, double width, double offset, XYZ start, XYZ end)
        {
            this.docs = docs;
            this.conduitType = conduitType;
            this.width = width;
            this.offset = offset;
            this.start = start;
            this.end = end;
        }

        public Status Set(out CableTray id)
        {
            // First() throws when the document has no Level. The tray is placed on whichever level
            // the collector yields first, whatever the heights of start and end.
            Element level = new FilteredElementCollector(docs.Doc).OfClass(typeof(Level)).ToElements().First();
            var con = CableTray.Create(docs.Doc, conduitType.Id, start, end, level.Id);
            // Offset is applied right after creation where the tray allows it (a vertical tray's
            // is read-only); the caller then overrides it with the real start height.
            var par = con.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);
            if (par != null && !par.IsReadOnly)
            {
                par.Set(offset);
            }
            con.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(width);
            con.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(width);
            id = con;
            // Returns a running status so the caller's chain continues, with the new tray passed
            // out through id.
            return Status.Run();
        }
    }
}
