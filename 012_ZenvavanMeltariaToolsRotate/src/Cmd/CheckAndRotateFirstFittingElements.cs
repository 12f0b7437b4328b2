/*
 * Rotates each fitting that is directly connected to the given instance until CheckNORMAL accepts
 * it against that instance. Every connector whose referenced owner is a FamilyInstance is checked
 * first. If the check fails, RotateFittingElement, a document regeneration and a re-check repeat
 * until the check passes or twenty attempts are used. Only direct neighbours are handled; this
 * file has no recursion.
 */
using Autodesk.Revit.DB;
using static Zenvavan.CachedDocs;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Rotate.Cmd
{
public class CheckAndRotateFirstFittingElements : IOperation
{
    private readonly Documents docs;

    private readonly IRepository repo;

    private readonly FamilyInstance fi;

    public CheckAndRotateFirstFittingElements(Documents docs, IRepository repo, FamilyInstance fi)
    {
        this.docs = docs;
        this.repo = repo;
        this.fi = fi;
    }

    public Status Set()
    {
        using var operate = new Operator();
        foreach (var c in fi.GetConnectors())
        {
            if (c.GetReferenceOfConnector() is not FamilyInstance re) continue;
            operate.RunOperation(new CheckNORMAL(docs, fi, re), out var check);
            if (check) continue;
            for (var j = 0;j < 20;j++)
            {
                if (check) break;
                operate.RunOperation(new RotateFittingElement(docs, repo, re));
                // Regenerating makes the re-check read the rotated element's updated connector
                // positions.
                docs.Doc.Regenerate();
                operate.RunOperation(new CheckNORMAL(docs, fi, re), out check);
            }
        }
        // Status.Run is returned whether or not every neighbour passed within its twenty attempts.
        return Status.Run();
    }
}
}
