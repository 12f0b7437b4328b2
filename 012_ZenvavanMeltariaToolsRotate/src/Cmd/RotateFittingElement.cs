/*
 * Rotates one fitting while it is temporarily detached from its neighbours. Each fitting connector
 * is disconnected from the first neighbour connector it is joined to, and that neighbour connector
 * is remembered. UnitBusbar then rotates the fitting when one can be created for it. Afterwards
 * each free fitting connector is rejoined to a remembered connector at the same origin. Failing
 * that, it is rejoined to one that faces the opposite way and lies nearby, after that connector's
 * owner is moved onto it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using static Zenvavan.CachedDocs;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.RotateUnit;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Rotate.Cmd
{
public class RotateFittingElement : IOperation
{
    private readonly Documents docs;

    private readonly IRepository repo;

    private readonly FamilyInstance current;

    public RotateFittingElement(Documents docs, IRepository repo, FamilyInstance current)
    {
        this.docs = docs;
        this.repo = repo;
        this.current = current;
    }

    public Status Set()
    {
        using var o = new Operator();

        var connect = current.GetConnectors();
        var disconnected = new List<Connector>();
        var movemap = new List<Element>();

        foreach (var c in connect)
        {
            var nextElement = c.GetReferenceOfConnector();
            if (nextElement != null)
            {
                var cons = nextElement.GetConnectors();
                movemap.Add(nextElement);

                foreach (var cc in cons)
                {
                    if (!c.IsConnectedTo(cc)) continue;

                    // Only the first joined connector of each neighbour is detached, and then the
                    // inner loop stops.
                    c.DisconnectFrom(cc);
                    disconnected.Add(cc);
                    break;
                }
            }
        }

        // If UnitBusbar.Create returns null the fitting is not rotated, but the reconnect pass
        // below still runs.
        var unitBusbar = UnitBusbar.Create(current);

        if (unitBusbar != null) unitBusbar.Rotate(repo);

        Transform tr = null;

        foreach (var c in connect)
        {
            foreach (var cc in disconnected)
            {
                XYZ vector = null;

                // Once c is connected it is skipped for the remaining remembered connectors, so
                // each fitting connector rejoins at most one of them.
                if (!c.IsConnected)
                {
                    // Coincident origins are joined as they are. Otherwise a candidate is accepted
                    // only if its Z axis is opposite to c's and its origin is within a 0.5
                    // tolerance.
                    if (c.Origin.IsAlmostEqualTo(cc.Origin))
                        c.ConnectTo(cc);
                    else if ((vector ?? (tr ?? Transform.CreateTranslation(XYZ.Zero)).OfVector(c.CoordinateSystem.BasisZ))
                                .IsAlmostEqualTo((tr ?? Transform.CreateTranslation(XYZ.Zero)).OfVector(cc.CoordinateSystem.BasisZ)
                                .Negate()) && c.Origin.IsAlmostEqualTo(cc.Origin, 0.5))
                    {
                        // The neighbour's owner, not the rotated fitting, is translated by the
                        // origin difference. For example, c at (0,0,1) and cc at (0,0,1.3) move
                        // the owner by (0,0,-0.3).
                        ElementTransformUtils.MoveElement(docs.Doc, cc.Owner.Id, c.Origin-cc.Origin);
                        c.ConnectTo(cc);
                    }
                }
            }
        }

        return Status.Run();
    }
}
}
