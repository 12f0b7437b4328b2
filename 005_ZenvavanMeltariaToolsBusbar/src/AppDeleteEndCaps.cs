using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Busbar.Cmd;
using Zenvavan.Operation;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Busbar
{
    /// <summary>
    /// Deletes every end cap of the picked piece's line.
    /// </summary>
    public class AppDeleteEndCaps : AppLineStep
    {
        public AppDeleteEndCaps() : base("Удалить заглушки")
        {
        }

        protected override void Run(IOperator pool, Documents docs, FamilyInstance piece)
        {
            pool.RunOperation(new DeleteEndCapRecurcive(docs, piece));
        }
    }
}
