/*
 * Returns the elements in `news` whose Id is absent from `olds`, keeping their order and any
 * duplicates. Example: olds {1, 2} and news {2, 3} give {3}.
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
    /// Получить новые линии
    /// </summary>
    class GetNewCables : IOperation<IEnumerable<Element>>
    {
        private readonly IEnumerable<ElementId> olds;
        private readonly IEnumerable<Element> news;

        public GetNewCables(IEnumerable<ElementId> olds, IEnumerable<Element> news)
        {
            this.olds = olds;
            this.news = news;
        }

        public Status Set(out IEnumerable<Element> param)
        {
            List<Element> list = new List<Element>();
            foreach (var item in news)
            {
                // Contains scans `olds` once per element, so the cost grows with the product of
                // both counts.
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
