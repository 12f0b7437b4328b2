/*
 * Chooses two conduit fitting family types for a busbar line by the integer stored in their shared
 * busbar type parameter. Horizontal lines use codes 221 and 321, and every other position type
 * uses 210 and 310. For each code the first matching type in the collector is taken. The result
 * always has exactly two entries, in code order.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using static Zenvavan.CachedDocs;

using Zenvavan.Meltaria.Tools.Model;

using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd
{
    internal class GetFamilySymbolBusbar : IOperation<List<FamilySymbol>>
    {
        #region Сonstructers & fields
        private readonly Documents docs;
        private readonly BusbarLine busbarLine;
        public GetFamilySymbolBusbar(Documents docs, BusbarLine busbarLine)
        {
            this.docs = docs;
            this.busbarLine = busbarLine;
        }
        #endregion
        #region Override methods
        public Status Set(out List<FamilySymbol> param)
        {
            param = new List<FamilySymbol>();
            var amperage = busbarLine.AmperageType;
            var symbols = new FilteredElementCollector(docs.Doc).OfCategory(BuiltInCategory.OST_ConduitFitting)
                .OfClass(typeof(FamilySymbol))
                .ToElements();
            if (busbarLine.PositionType == PositionType.Horizontal)
            {
                // The ?. makes types that lack the parameter compare null with 221, so they are
                // skipped rather than throwing.
                var horisontalStand = symbols.FirstOrDefault(e => e.get_Parameter(M_ParameterSet.BusbarType.Guid)?.AsInteger() == 221);
                var horisontalPower = symbols.FirstOrDefault(e => e.get_Parameter(M_ParameterSet.BusbarType.Guid)?.AsInteger() == 321);
                // If no type has the code, FirstOrDefault yields null and the as cast keeps it, so
                // an entry in the list can be null.
                param.Add(horisontalStand as FamilySymbol);
                param.Add(horisontalPower as FamilySymbol);
            }
            else
            {
                var verticalStand = symbols.FirstOrDefault(e => e.get_Parameter(M_ParameterSet.BusbarType.Guid)?.AsInteger() == 210);
                var verticalPower = symbols.FirstOrDefault(e => e.get_Parameter(M_ParameterSet.BusbarType.Guid)?.AsInteger() == 310);
                param.Add(verticalStand as FamilySymbol);
                param.Add(verticalPower as FamilySymbol);
            }

            return Status.Run();
        }
        #endregion
    }
}
