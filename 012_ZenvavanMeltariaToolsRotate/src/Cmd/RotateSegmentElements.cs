/*
 * Walks outward from a starting element through fittings that share its line name and have a
 * BusbarType below 200. Each one is rotated until CheckNORMAL accepts it against the element it
 * was reached from. Set reads the line name once into a field that CheckRecursive compares
 * against, so Set must run before the walk. A visited list shared by reference keeps each fitting
 * from being processed twice.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static Zenvavan.CachedDocs;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using Zenvavan.Meltaria.Tools.Model;

namespace Zenvavan.Meltaria.Tools.Rotate.Cmd
{
internal class RotateSegmentElements : IOperation
{
    private readonly Documents docs;

    private readonly IRepository repo;

    private readonly FamilyInstance element;

    private string lineName;

    public RotateSegmentElements(Documents docs, IRepository repo, FamilyInstance element)
    {
        this.docs = docs;
        this.repo = repo;
        this.element = element;
    }

    public Status Set()
    {
        lineName = element.get_Parameter(M_ParameterSet.LineName.Guid).AsString();

        var elements = new List<FamilyInstance>();

        CheckRecursive(element, ref elements);

        return Status.Run();
    }

    private void CheckRecursive(FamilyInstance straight, ref List<FamilyInstance> curves)
    {
        foreach (var c in straight.GetConnectors())
        {
            var rc = c.GetReferenceOfConnector();
            if (rc is not FamilyInstance r) continue;
            // The neighbour's own parameter is compared with the starting element's line name. A
            // differing value ends the walk on that branch.
            if (rc.get_Parameter(M_ParameterSet.LineName.Guid).AsString() != lineName) continue;

            // Neighbours are skipped if their symbol lacks the parameter or has a value of 200 or
            // more. For example, 150 passes and 200 is skipped.
            if (r.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid) is not { } parameter ||
                parameter.AsInteger() >= 200) continue;

            if (curves.FirstOrDefault(e => e.Id == r.Id) == null)
            {
                using var o = new Operator();
                o.RunOperation(new CheckNORMAL(docs, straight, r), out var check);

                // There are at most four rotations. Each pass rotates, regenerates and re-checks
                // only while check is false, so once a pass succeeds the remaining passes do
                // nothing.
                for (int i = 0; i < 4; i++) 
                {
                    if (!check)
                    {
                        o.RunOperation(new RotateFittingElement(docs, repo, r)).RunOperation(poo =>
                        {
                            docs.Doc.Regenerate();
                        }).RunOperation(new CheckNORMAL(docs, straight, r), out check);
                    }
                }
                // The fitting is marked visited and walked through even if four rotations did not
                // satisfy the check.
                curves.Add(r);
                CheckRecursive(r, ref curves);
            }
        }
    }
}
}
