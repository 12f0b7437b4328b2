/*
 * Asks the user to pick one cable tray or cable tray fitting, with status as the prompt, and
 * returns that element. Any exception from the pick, including the user cancelling, is caught and
 * reported as Cancel with a null result. A reference that resolves to no element gives Failed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class SelectBusbarLineElement : IOperation<Element>
    {
        private readonly CachedDocs.Documents docs;
        private readonly string status;

        public SelectBusbarLineElement(CachedDocs.Documents docs, string status)
        {
            this.docs = docs;
            this.status = status;
        }

        public Status Set(out Element param)
        {
            try
            {
                // The two categories are handed to PickFilter, which the pick uses as its
                // selection filter.
                var r = docs.Selection.PickObject(ObjectType.Element,
                    new PickFilter(new[]
                    {
                        BuiltInCategory.OST_CableTray, BuiltInCategory.OST_CableTrayFitting
                    }), status);
                param = docs.Doc.GetElement(r.ElementId);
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
