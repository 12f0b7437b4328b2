/*
 * Walks the connector graph outward from a starting fitting. Each reachable fitting is rotated
 * until CheckNORMAL accepts it against the element it was reached from. CheckRecursive passes a
 * shared visited list by reference, so no element is rotated or expanded twice and cycles end. Set
 * starts the walk with an empty list and always reports Status.Run.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static Zenvavan.CachedDocs;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Rotate.Cmd
{
public class CheckAndRotateFittingElements : IOperation
{
    private readonly Documents docs;

    private readonly IRepository repo;

    private readonly FamilyInstance element;

    public CheckAndRotateFittingElements(Documents docs, IRepository repo, FamilyInstance element)
    {
        this.docs = docs;
        this.repo = repo;
        this.element = element;
    }

    public Status Set()
    {
        var list = new List<FamilyInstance>();

        CheckRecursive(element, ref list);

        return Status.Run();
    }

    private void CheckRecursive(FamilyInstance control, ref List<FamilyInstance> elements)
    {
        foreach (var c in control.GetConnectors())
        {
            var rc = c.GetReferenceOfConnector();
            if (rc is not FamilyInstance r) continue;

            var t = r.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger();
            // Neighbours whose symbol's BusbarType value modulo 600 is 99 or less are skipped and
            // not walked through. For example, 650 gives 50 and is skipped, while 720 gives 120
            // and is processed.
            if (r.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger()%600 <= 99) continue;

            // A linear search by Id means each fitting is handled only the first time it is
            // reached.
            if (elements.FirstOrDefault(e => e.Id == r.Id) == null)
            {
                using var o = new Operator();
                o.RunOperation(new CheckNORMAL(docs, control, r), out var check);
                // There are up to twenty rotate-regenerate-recheck rounds. If none passes, the
                // element is still marked visited and the walk goes on through it.
                for (var i = 0;i < 20;i++)
                {
                    if (check) break;
                    o.RunOperation(new RotateFittingElement(docs, repo, r));
                    docs.Doc.Regenerate();
                    o.RunOperation(new CheckNORMAL(docs, control, r), out check);
                }
                elements.Add(r);
                // The walk is depth-first: a neighbour's own connectors are handled before the
                // remaining connectors of control.
                CheckRecursive(r, ref elements);
            }
        }
    }
}
}
