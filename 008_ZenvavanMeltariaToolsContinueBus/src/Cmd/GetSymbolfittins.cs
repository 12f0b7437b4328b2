/*
 * Returns the cable tray fitting family types whose shared busbar type parameter equals the
 * integer value of the given BusbarType. It fails only when the document contains no cable tray
 * fitting types.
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
    internal class GetSymbolfittins : IOperation<IEnumerable<FamilySymbol>>
    {
        #region Setters & getters
        private readonly Documents docs;
        private readonly BusbarType busbarType;
        #endregion
        #region Constructors & methods
        public GetSymbolfittins(Documents docs, BusbarType busbarType)
        {
            this.docs = docs;
            this.busbarType = busbarType;
        }
        #endregion
        #region Override methods
        public Status Set(out IEnumerable<FamilySymbol> param)
        {
            var col = new FilteredElementCollector(docs.Doc).OfCategory(BuiltInCategory.OST_CableTrayFitting)
                .OfClass(typeof(FamilySymbol))
                .Cast<FamilySymbol>();
            // The Where is lazy, so when nothing matches the call still returns Run with an empty
            // sequence. The collector is enumerated once for Count and again each time param is
            // enumerated.
            param = col.Count() > 0 ? col.Where(f => f.get_Parameter(M_ParameterSet.BusbarType.Guid)?.AsInteger() == (int)busbarType) : null;
            if (param == null)
            {
                return Status.Failed();
            }
            return Status.Run();
        }
        #endregion
    }
}
