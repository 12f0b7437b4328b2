/*
 * Chains three operations inside the step's transaction: it finds the EndCap catalogue element,
 * loads its family to get the symbol ids, and then runs the recursive end-cap walk with the first
 * id's symbol.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Busbar.Cmd;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using static Zenvavan.CachedDocs;
using DataElement = Zenvavan.Meltaria.Base.Data.Element;

namespace Zenvavan.Meltaria.Tools.Busbar
{
    /// <summary>
    /// Closes every open end of the picked piece's line with an end cap from the catalogue.
    /// </summary>
    public class AppAddEndCaps : AppLineStep
    {
        public AppAddEndCaps() : base("Добавить заглушки")
        {
        }

        protected override void Run(IOperator pool, Documents docs, FamilyInstance piece)
        {
            pool.RunOperation(new GetBaseBusbar(Repo, BusbarType.EndCap), out DataElement endCap)
                .RunOperation(new LoadFamilyAndGetItSymbolIds(docs.Doc, new[] { endCap }), out IEnumerable<ElementId> ids)
                .RunOperation(poo => poo.RunOperation(new AddEndCapRecurcive(docs, piece, (FamilySymbol)docs.Doc.GetElement(ids.First()), Repo)));
        }
    }
}
