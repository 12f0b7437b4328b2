/*
 * Keeps the family instances in news whose ids are absent from olds, preserving their order.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd
{
    internal class GetNewFittings : IOperation<IEnumerable<FamilyInstance>>
    {
        #region Сonstructers & fields
        private readonly IEnumerable<ElementId> olds;
        private readonly IEnumerable<FamilyInstance> news;
        public GetNewFittings(IEnumerable<ElementId >olds, IEnumerable<FamilyInstance> news)
        {
            this.olds = olds;
            this.news = news;
        }
        #endregion
        #region Override methods
        public Status Set(out IEnumerable<FamilyInstance> param)
        {
            var elems = new List<FamilyInstance>();
            foreach (var n in news)
            {
                // Each check calls Contains on olds, which may enumerate the whole sequence. A
                // large or lazy olds therefore makes this loop slower.
                if (!olds.Contains(n.Id))
                {
                    elems.Add(n);
                }
            }
            param = elems;
            return Status.Run();
        }
        #endregion
    }
}
