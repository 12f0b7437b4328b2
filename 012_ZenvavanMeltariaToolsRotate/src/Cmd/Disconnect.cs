/*
 * Gathers an element's own connectors and every connector of each element those connectors
 * reference. Both are returned as a two-item list. It only reads connectors and changes no
 * connection.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Rotate.Cmd
{
public class Disconnect : IOperation<List<List<Connector>>>
{
    private readonly Element element;

    public Disconnect(Element element)
    {
        this.element = element;
    }

    public Status Set(out List<List<Connector>> param)
    {
        var connectors = element.GetConnectors();
        var children = new List<Connector>();

        foreach (var connector in connectors)
        {
            var referenceElement = connector.GetReferenceOfConnector();
            if (referenceElement != null)
            {
                var conSonns = referenceElement.GetConnectors();
                // A neighbour reached through several connectors adds its connectors once for each
                // of them.
                if (conSonns != null) children.AddRange(conSonns);
            }
        }
        // Index 0 holds the element's connectors and index 1 the neighbour connectors; index 1 may
        // be empty.
        param = new List<List<Connector>> {connectors, children};

        return Status.Run();
    }
}
}
