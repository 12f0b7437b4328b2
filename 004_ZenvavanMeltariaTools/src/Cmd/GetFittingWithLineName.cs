/*
 * Finds, from a starting element, a connected busbar fitting that already carries a line name. A
 * depth-first walk follows connectors through unnamed busbar fittings and cable trays. It records
 * visited elements in a shared list and stores the first hit in the ft field, which Set returns.
 * The result is null when nothing named can be reached.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class GetFittingWithLineName : IOperation<FamilyInstance>
    {
        private readonly Documents docs;
        private Element element;
        private FamilyInstance ft;

        public GetFittingWithLineName(Documents docs, Element element)
        {
            this.docs = docs;
            this.element = element;
        }

        public Status Set(out FamilyInstance param)
        {
            // A null start gives a null result with a Run status, so callers must test the result
            // rather than the status.
            if (element == null)
            {
                param = null;
                return Status.Run();
            }
            var tmp = element;
            // Seeding the visited list with the start element keeps the walk from returning it or
            // walking into it again.
            var curves = new List<Element> {tmp};
            CheckRecursive(ref tmp, ref curves);
            
            param = ft;
            return Status.Run();
        }

        /// <summary>
        /// Depth-first; once a nested call sets ft, the walk stops, so the first match wins.
        /// </summary>
        private void CheckRecursive(ref Element straight, ref List<Element> curves)
        {
            foreach (var c in straight.GetConnectors())
            {
                if (c.Utility) continue;
                var el = c.GetReferenceOfConnector();
                if (el == null) continue;
                if (el is FamilyInstance fi)
                {
                    // Family instances whose type lacks the busbar type parameter are neither
                    // returned nor walked through.
                    if (fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid) == null) continue;
                    if (curves.FirstOrDefault(e => e.Id == fi.Id) == null &&
                        !string.IsNullOrEmpty(fi.get_Parameter(M_ParameterSet.LineName.Guid).AsString()))
                    {
                        ft = fi;
                        return;
                    }
                    else
                    {
                        if (curves.FirstOrDefault(e => e.Id == fi.Id) == null)
                        {
                            if (element.Id != fi.Id)
                                curves.Add(fi);
                            CheckRecursive(ref el, ref curves);
                            if (ft != null) return;
                        }
                    }
                }
                else
                {
                    // Non-family elements are followed only when they are cable trays, and any
                    // other category ends that branch. For example, a chain of tray A, unnamed
                    // fitting B, tray C and fitting D named L1, started from A, returns D.
                    if (el.Category.Id.IntegerValue == (int) BuiltInCategory.OST_CableTray &&
                        curves.FirstOrDefault(e => e.Id == el.Id) == null)
                    {
                        if (element.Id != el.Id)
                            curves.Add(el);
                        CheckRecursive(ref el, ref curves);
                        if (ft != null) return;
                    }
                }
            }
        }
    }
}
