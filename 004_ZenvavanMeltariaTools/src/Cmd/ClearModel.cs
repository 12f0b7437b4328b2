/*
 * Deletes cable trays whose offset parameter is below 0.011 internal units, negative values
 * included, and that have no connected connector. doc.Delete needs an open transaction, so Set
 * must run inside one.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class ClearModel : IOperation
    {
        private readonly Document doc;

        public ClearModel(Document doc)
        {
            this.doc = doc;
        }

        public Status Set()
        {
            var emp = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_CableTray).OfClass(typeof(CableTray)).Where(e => e.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble() < 0.011)
               .Where(e =>
               {
                   var cs = e.GetConnectors();
                   // A tray whose connector lookup returns null is kept, while one with an empty
                   // collection counts zero connected and is deleted.
                   if (cs == null) return false;
                   var c = cs.Where(x => x.IsConnected)?.Count();
                   if (c != 0) return false;
                   return true;
               });
            // The query is lazy, so Count and Select each run both filters again.
            if (emp != null && emp.Count() > 0)
            {
                doc.Delete(emp.Select(e => e.Id).ToArray());
            }
            return Status.Run();
        }
    }
}
