using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Busbar.Cmd;
using Zenvavan.Operation;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Busbar
{
    /// <summary>
    /// Hides the docking blocks at every joint of the picked piece's line.
    /// </summary>
    public class AppRemoveDockingBlocks : AppLineStep
    {
        public AppRemoveDockingBlocks() : base("Удалить соединительные блоки")
        {
        }

        protected override void Run(IOperator pool, Documents docs, FamilyInstance piece)
        {
            pool.RunOperation(new RemoveDockingMonoblockRecurcive(docs.Doc, piece));
        }
    }
}
