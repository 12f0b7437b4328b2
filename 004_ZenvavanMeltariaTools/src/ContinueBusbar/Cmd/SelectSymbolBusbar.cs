/*
 * Asks the user to pick one element, limited by PickFilter to the conduit and conduit fitting
 * categories, and returns it through the out parameter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd
{
    internal class SelectSymbolBusbar : IOperation<Element>
    {
        private readonly Documents docs;
        private readonly BusbarLine busbarLine;

        public SelectSymbolBusbar(Documents docs)
        {
            this.docs = docs;
        }

        public Status Set(out Element param)
        {
            try
            {
                var r = docs.Selection.PickObject(ObjectType.Element, new PickFilter(BuiltInCategory.OST_Conduit, BuiltInCategory.OST_ConduitFitting), $"Выделите кабельный лоток или секцию шинопровода");
                param = docs.Doc.GetElement(r.ElementId);
               
                return Status.Run();
            }
            catch
            {
                // Any exception, including the one PickObject throws when the user presses Esc,
                // ends as Cancel with a null element.
                param = null;
                return Status.Cancel();
            }
        }
    }
}
