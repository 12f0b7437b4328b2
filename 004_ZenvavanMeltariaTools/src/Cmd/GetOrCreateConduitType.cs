using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Returns the cable tray type of the busbar lines, duplicating the first cable tray type when
    /// the project has none yet, so that setting its fittings leaves the other types as they are.
    /// Needs a started transaction when the type is created.
    /// </summary>
    public class GetOrCreateConduitType : IOperation<CableTrayType>
    {
        private const string TypeName = "Meltaria";
        private readonly Documents docs;

        public GetOrCreateConduitType(Documents docs)
        {
            this.docs = docs;
        }

        public Status Set(out CableTrayType param)
        {
            var types = new FilteredElementCollector(docs.Doc).OfClass(typeof(CableTrayType)).Cast<CableTrayType>().ToList();
            param = types.FirstOrDefault(e => e.Name == TypeName) ?? types.FirstOrDefault()?.Duplicate(TypeName) as CableTrayType;
            if (param == null) return Status.Failed("В проекте нет ни одного типа кабельного лотка.");
            return Status.Run();
        }
    }
}
