/*
 * Walks a run of straight busbar pieces outward from one family instance through their connectors,
 * and collects the points where the run ends, each mapped to what sits there. Set rebuilds the
 * pairs field, fills it through the recursive GetCablesRecurcive, and only when exactly two ends
 * are found returns them and deletes every straight piece visited plus the starting instance. An
 * end is a non-straight busbar, a cable tray, or an open connector mapped to null.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvavan.Meltaria.Tools.JoinBusbar.Cmd
{
    internal class GetPairElementPoint : IOperation<Dictionary<XYZ, Element>>
    {
        private readonly CachedDocs.Documents docs;
        private readonly FamilyInstance fi;
        /// <summary>
        /// Keyed by connector origin; rebuilt on each Set call and read during the recursion, so it
        /// must exist before the walk starts.
        /// </summary>
        private Dictionary<XYZ, Element> pairs;
        public GetPairElementPoint(CachedDocs.Documents docs, FamilyInstance element)
        {
            this.docs = docs;
            fi = element;
        }

        public Status Set(out Dictionary<XYZ, Element> param)
        {
            pairs = new Dictionary<XYZ, Element>();
            ICollection<Element> temps = new List<Element>();
            GetCablesRecurcive(fi, ref temps);
            // The starting instance joins the deletion list even when the walk never added it as a
            // straight piece.
            if (temps.FirstOrDefault(e => e.Id.IntegerValue == fi.Id.IntegerValue) == null)
                temps.Add(fi);
            param = null;
            // Any count other than two, such as a branch with three ends, leaves param null and
            // deletes nothing, yet the status is still Run.
            if (pairs != null && pairs.Count == 2)
            {
                param = pairs;
                Zenvavan.Service.Util.Delete(docs.Doc, temps);
            }

            return Status.Run();
        }

        private void GetCablesRecurcive(Element element, ref ICollection<Element> curves)
        {
            // curves doubles as the visited set: a straight piece is recursed into only the first
            // time it is added, which stops the walk from bouncing back along the run.
            foreach (var cn in Service.Util.GetConnectors(element))
            {
                Element ref_element = Service.Util.GetReferenceOfConnector(cn);
                if (ref_element is FamilyInstance r)
                {
                    Parameter p = r.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid);
                    if (p != null)
                    {
                        // A family instance whose type lacks the busbar-type parameter is skipped
                        // and never counts as an end.
                        BusbarType pValue = (BusbarType)p.AsInteger();
                        if (pValue != BusbarType.Straight)
                        {
                            // Ends are deduplicated by position with a 1e-9 tolerance, so
                            // connectors meeting at one point give a single entry, the first one
                            // seen.
                            if (pairs.Keys.FirstOrDefault(e =>
                            {
                                if (e.IsAlmostEqualTo(cn.Origin, 0.000000001))
                                    return true;
                                else return false;
                            }) == null)
                                pairs.Add(cn.Origin, r);
                        }
                        else if (pValue == BusbarType.Straight)
                        {
                            if (curves.FirstOrDefault(e => e.Id == r.Id) == null)
                            {
                                curves.Add(r);
                                GetCablesRecurcive(r, ref curves);
                            }
                        }
                    }
                }
                else if (ref_element != null)
                {
                    // A connected element that is neither a family instance nor a cable tray is
                    // ignored and does not count as an end.
                    if (ref_element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTray)
                    {
                        if (pairs.Keys.FirstOrDefault(e =>
                         {
                             if (e.IsAlmostEqualTo(cn.Origin, 0.000000001))
                                 return true;
                             else return false;
                         }) == null)
                            pairs.Add(cn.Origin, ref_element);
                    }
                    continue;
                }
                else
                {
                    // A null reference means the connector is unconnected, so its point is stored
                    // as an open end with no element.
                    if (pairs.Keys.FirstOrDefault(e =>
                    {
                        if (e.IsAlmostEqualTo(cn.Origin, 0.000000001))
                            return true;
                        else return false;
                    }) == null)
                        pairs.Add(cn.Origin, null);
                }
            }
        }
    }
}
