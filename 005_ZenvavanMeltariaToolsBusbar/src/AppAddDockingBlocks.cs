using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Busbar.Cmd;
using Zenvavan.Operation;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Busbar
{
    /// <summary>
    /// Shows a docking block at every joint of the picked piece's line.
    /// </summary>
    public class AppAddDockingBlocks : AppLineStep
    {
        public AppAddDockingBlocks() : base("Добавить соединительные блоки")
        {
        }

        protected override void Run(IOperator pool, Documents docs, FamilyInstance piece)
        {
            pool.RunOperation(new AddDockingMonoblockRecurcive(docs.Doc, piece));
        }
    }
}
