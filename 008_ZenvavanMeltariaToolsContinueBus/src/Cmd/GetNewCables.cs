/*
 * Filters news down to the elements whose id does not occur in olds, keeping their order.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd
{
    internal class GetNewCables : IOperation<IEnumerable<Element>>
    {
        #region Сonstructers & fields
        private readonly IEnumerable<ElementId> olds;
        private readonly IEnumerable<Element> news;
        public GetNewCables(IEnumerable<ElementId> olds, IEnumerable<Element> news)
        {
            this.olds = olds;
            this.news = news;
        }
        #endregion
        #region Override methods
        public Status Set(out IEnumerable<Element> param)
        {
            var elems = new List<Element>();
            foreach (var n in news)
            {
                // Contains is called on olds for every element in news. If olds is a lazy query,
                // it is re-enumerated each time, so the cost grows with both counts.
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
