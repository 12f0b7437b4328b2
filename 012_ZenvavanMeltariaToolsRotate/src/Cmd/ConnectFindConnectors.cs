/*
 * Reconnects one set of connectors to a second set, using the two-list shape that Disconnect
 * builds. list[0] holds the connectors to attach and list[1] the candidates. A candidate at
 * exactly the same origin is connected directly. Otherwise the nearest candidate's owner is moved
 * onto the connector and then connected. The document is regenerated before and after each
 * connector so that positions reflect earlier moves.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System.Collections.Generic;
using System.Windows;

namespace Zenvavan.Meltaria.Tools.Rotate.Cmd
{
public class ConnectFindConnectors : IOperation
{
    private readonly Document doc;

    private readonly List<List<Connector>> list;

    private readonly double radius;

    public ConnectFindConnectors(Document doc, List<List<Connector>>list, double radius = 0.722)
    {
        this.doc = doc;
        this.list = list;
        this.radius = radius;
    }

    public Status Set()
    {
        foreach (var c in list[0])
        {
            doc.Regenerate();
            var conns = new Dictionary<Connector, double>();
            foreach (var cc in list[1])
            {
                // list[1] may hold the same connector twice (see Disconnect); it is kept once.
                conns[cc] = (cc.Origin-c.Origin).GetLength();
                // Coincidence uses a 1e-09 tolerance. The IsConnected guard stops a second
                // candidate at the same point from also being attached.
                if (!c.IsConnected && c.Origin.IsAlmostEqualTo(cc.Origin,1e-09))
                {
                    MessageBox.Show(cc.Owner.ToString());
                    c.ConnectTo(cc);
                }
            }

            if (!c.IsConnected)
            {
                // The nearest candidate is chosen by straight-line distance between origins. First
                // throws if list[1] is empty.
                var fc = conns.OrderBy(kvp => kvp.Value).First();
                if (!c.IsConnected)
                {
                    MessageBox.Show(fc.Key.Owner.ToString());
                    // The candidate's whole owner is translated by the offset. For example, a
                    // candidate at (1,0,0) and c at (1,0,0.5) give a move of (0,0,0.5), so the
                    // candidate lands on c before ConnectTo.
                    ElementTransformUtils.MoveElement(doc, fc.Key.Owner.Id, c.Origin-fc.Key.Origin);
                    c.ConnectTo(fc.Key);
                }
            }
            
            doc.Regenerate();
        }

        return Status.Run();
    }

    private BoundingBoxXYZ GetBoundingBox(XYZ e)
    {
        var boundingBoxXyz = new BoundingBoxXYZ();
        var radiusFoot = radius.MmToFoot();

        boundingBoxXyz.Max = e + XYZ.BasisX * radiusFoot + XYZ.BasisY * radiusFoot + XYZ.BasisZ * radiusFoot;
        boundingBoxXyz.Min = e + ((XYZ.BasisX * radiusFoot).Negate() + (XYZ.BasisY * radiusFoot).Negate() +
                             (XYZ.BasisZ * radiusFoot).Negate());

        return boundingBoxXyz;
    }
}
}
