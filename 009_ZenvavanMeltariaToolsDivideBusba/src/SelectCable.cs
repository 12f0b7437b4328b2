/*
 * Lets the user pick one cable tray element in the current Revit document, returning it through
 * the out parameter with Run, or null with Cancel if picking throws.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;

using static Zenvavan.CachedDocs;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

using System;

namespace Zenvavan.Meltaria.Tools.DivideBusbar.Cmd
{
    class SelectCable : IOperation<CableTray>
    {
        private readonly Documents docs;
        public SelectCable(Documents docs)
        {
            this.docs = docs;
        }

        public Status Set(out CableTray param)
        {
            try
            {
                // Pressing Escape makes PickObject throw, so a cancelled pick ends up in the
                // catch.
                var reference = docs.Selection.PickObject(ObjectType.Element,
                new PickFilter(BuiltInCategory.OST_CableTray),
                string.Format("Выделите прямой участок кабельно лотка"));

                param = docs.Doc.GetElement(reference.ElementId) as CableTray;
            }
            catch (Exception)
            {
                // An out parameter needs a value on every path.
                param = null;
                return Status.Cancel();
            }
            return Status.Run();
        }
    }
}
