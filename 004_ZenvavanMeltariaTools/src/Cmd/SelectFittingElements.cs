/*
 * Lets the user pick several cable tray fittings, prompted with status, and returns the resolved
 * elements. Only the fitting category is passed to PickFilter. An empty pick gives a null result
 * with Failed. Any exception from the pick, including cancellation, gives Cancel with a null
 * result.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class SelectFittingElements : IOperation<IEnumerable<Element>>
    {
        private readonly CachedDocs.Documents docs;
        private readonly string status;

        public SelectFittingElements(CachedDocs.Documents docs, string status)
        {
            this.docs = docs;
            this.status = status;
        }

        public Status Set(out IEnumerable<Element> param)
        {
            try
            {
                var r = docs.Selection.PickObjects(ObjectType.Element,
                    new PickFilter(new[]
                    {
                        BuiltInCategory.OST_CableTrayFitting,
                    }), status);
                var collecion = new List<Element>();
                foreach (var reference in r)
                {
                    // A reference that resolves to no element adds a null entry here.
                    collecion.Add(docs.Doc.GetElement(reference.ElementId));
                }

                // Null stands for an empty pick, so callers never receive an empty list.
                param = collecion.Count > 0 ? collecion : null;
                return param == null ? Status.Failed() : Status.Run();
            }
            catch
            {
                param = null;
                return Status.Cancel();
            }
        }
    }
}
