/*
 * Walks every element reachable by connector links from a starting family instance. It collects
 * the start and each family instance reached through a non-utility connector, then deletes the
 * ones whose symbol has BusbarType 102, all in one call. Two lists are kept: `curves` marks
 * elements already walked, while `list` holds the deletion candidates. An element reached only
 * through utility connectors is therefore walked but never deleted.
 */
using Autodesk.Revit.DB;
using static Zenvavan.CachedDocs;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvavan.Meltaria.Tools.Busbar.Cmd
{
    /// <summary>
    /// Удаление ответвления рекурсивно
    /// </summary>
    class DeleteEndCapRecurcive : IOperation
    {
        private readonly Documents docs;
        private readonly FamilyInstance straight;
        /// <summary>
        /// An instance field that Set never clears, so calling Set twice on one object keeps the
        /// first call's candidates.
        /// </summary>
        private List<FamilyInstance> list = new List<FamilyInstance>();

        public DeleteEndCapRecurcive(Documents docs, FamilyInstance straight)
        {
            this.docs = docs;
            this.straight = straight;
        }

        /// <summary>
        /// Удалить
        /// </summary>
        /// <returns></returns>
        public Status Set()
        {
            List<Element> curves = new List<Element>() { straight };
            list.Add(straight);
            GetCablesRecurcive(straight, ref curves);
            // The type is read from the family symbol, so every instance of the same type gets the
            // same result.
            var busbars = list.Where(e => e.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger() == 102)?.Select(e => e.Id).ToList();
            docs.Doc.Delete(busbars);
            return Status.Run();
        }

        private void GetCablesRecurcive(Element straight, ref List<Element> curves)
        {
            var connectors = Util.GetConnectors(straight);

            foreach (var item in connectors)
            {
                var el = Util.GetReferenceOfConnector(item);
                if (el != null)
                {
                    // The Utility flag is checked on the current element's connector, not on the
                    // far side.
                    if (!item.Utility)
                    {
                        var family = el as FamilyInstance;
                        if (family != null && list.FirstOrDefault(e => e.Id == el.Id) == null) list.Add(family);
                    }
                    if (curves.FirstOrDefault(e => e.Id == el.Id) == null)
                    {
                        curves.Add(el);
                        GetCablesRecurcive(el, ref curves);
                    }
                }
            }
        }
    }
}
