using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Creates a short temporary tray of the given type and size at the offset (feet) above the
    /// first level; it needs a started transaction.
    /// </summary>
    public class CreateTempConduit : IOperation<CableTray>
    {
        private readonly Documents docs;
        private readonly CableTrayType type;
        private readonly double width;
        private readonly double height;
        private readonly double offset;

        public CreateTempConduit(Documents docs, CableTrayType type, double width, double height, double offset)
        {
            this.docs = docs;
            this.type = type;
            this.width = width;
            this.height = height;
            this.offset = offset;
        }

        public Status Set(out CableTray param)
        {
            var status = new CreateConduit(docs, type, width, height, XYZ.Zero, XYZ.BasisX).Set(out param);
            param.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).Set(offset);
            return status;
        }
    }
}
