/*
 * Walks outward from one starting element through connected cable trays and busbar fittings, and
 * returns the first fitting whose BusbarType is not Straight and whose LineName parameter holds a
 * non-empty string. Set seeds a visited list with the start element and calls CheckRecursive,
 * which follows each connector's reference depth-first. The ft field carries a found fitting back
 * out and stops the recursion at every level. When nothing qualifies, or the start element is
 * null, the result is null and the status is still Run.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class GetNonStraightWithLineName : IOperation<FamilyInstance>
    {
        private readonly CachedDocs.Documents docs;
        /// <summary>
        /// Set by CheckRecursive on a match; once it is non-null, every level of the recursion
        /// returns at once.
        /// </summary>
        private FamilyInstance ft;
        private Element element;
        public GetNonStraightWithLineName(CachedDocs.Documents docs, Element element)
        {
            this.docs = docs;
            this.element = element;
        }

        public Status Set(out FamilyInstance param)
        {
            if (element == null)
            {
                param = null;
                return Status.Run();
            }

            // The start element is placed in the visited list first, so the walk never returns it
            // as the match and never re-enters it.
            var straight = element;
            var curves = new List<Element>{ straight };
            CheckRecursive(ref straight,ref curves);

            param = ft;
            return Status.Run();

        }

        private void CheckRecursive(ref Element straight, ref List<Element> curves)
        {
            var connectors = Util.GetConnectors(straight);
            foreach (var connector in connectors)
            {
                // Connectors flagged as Utility are never followed.
                if(connector.Utility) continue;
                var r = Util.GetReferenceOfConnector(connector);
                if (r == null)
                {
                    continue;
                }
                
                var fire = r as FamilyInstance;
                if (fire != null)
                {
                    var tsc = fire.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid);
                    if (tsc != null)
                    {
                        var typeCable = tsc.AsInteger();
                        // The LineName value is read from the instance, while BusbarType is read
                        // from its symbol. A fitting can only match if its Id is not yet in the
                        // visited list.
                        if (typeCable != (int) BusbarType.Straight &&
                            curves.FirstOrDefault(e => e.Id == fire.Id) == null && !string.IsNullOrEmpty(fire.get_Parameter(M_ParameterSet.LineName.Guid).AsString()))
                        {
                            ft = fire;
                            return;
                        }

                        // A fitting that did not match (straight, or with an empty line name) is
                        // marked visited and walked through, so the search continues past it.
                        if (curves.FirstOrDefault(e => e.Id == fire.Id) == null)
                        {
                            if (element.Id != fire.Id)
                            {
                                curves.Add(fire);
                            }

                            CheckRecursive(ref r, ref curves);
                            // Passes a find from a deeper level upward, so the remaining
                            // connectors here are not examined.
                            if (ft != null) return;
                        }
                    }
                }
                else if (r.Category.Id.IntegerValue == (int) BuiltInCategory.OST_CableTray &&
                    curves.FirstOrDefault(e => e.Id == r.Id) == null)
                {
                    // Cable trays are traversed the same way as non-matching fittings, but they
                    // can never be the result themselves.
                    if (element.Id != r.Id)
                    {
                        curves.Add(r);
                    }
                    CheckRecursive(ref r, ref curves);
                    if (ft != null) return;
                }
            }
        }
    }
}
