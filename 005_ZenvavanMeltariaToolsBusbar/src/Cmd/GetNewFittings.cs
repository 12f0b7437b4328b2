/*
 * Keeps the instances in `news` whose Id does not appear in `olds`, in input order. Example: olds
 * {5} and news with Ids 4, 5 and 6 give the instances with Ids 4 and 6.
 */
using Autodesk.Revit.DB;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvavan.Meltaria.Tools.Busbar.Cmd
{
    /// <summary>
    /// Получить новые фитинги
    /// </summary>
    class GetNewFittings : IOperation<IEnumerable<FamilyInstance>>
    {
        private readonly IEnumerable<ElementId> olds;
        private readonly IEnumerable<FamilyInstance> news;

        public GetNewFittings(IEnumerable<ElementId> olds, IEnumerable<FamilyInstance> news)
        {
            this.olds = olds;
            this.news = news;
        }

        public Status Set(out IEnumerable<FamilyInstance> param)
        {
            List<FamilyInstance> list = new List<FamilyInstance>();
            foreach (var item in news)
            {
                // A linear scan of `olds` for each element, with Ids compared by value.
                if (!olds.Contains(item.Id))
                {
                    list.Add(item);
                }
            }
            param = list;
            return Status.Run();
        }
    }
}
