using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Returns the start element and every cable tray and busbar fitting connected to it, walking
    /// through the trays and fittings; each element is visited once. The repository is not needed
    /// for the walk.
    /// </summary>
    public class GetAllBusbarElements : IOperation<IEnumerable<Element>>
    {
        private readonly Document doc;
        private readonly Element element;

        public GetAllBusbarElements(Document doc, IRepository repo, Element element)
        {
            this.doc = doc;
            this.element = element;
        }

        public GetAllBusbarElements(CachedDocs.Documents docs, IRepository repo, Element element)
            : this(docs?.Doc, repo, element)
        {
        }

        public Status Set(out IEnumerable<Element> param)
        {
            var elements = new List<Element> { element };
            for (var i = 0; i < elements.Count; i++)
            {
                foreach (var c in elements[i].GetConnectors())
                {
                    if (c.Utility) continue;
                    var el = c.GetReferenceOfConnector();
                    if (el == null || elements.Any(e => e.Id == el.Id)) continue;
                    // Only cable trays and fittings whose type carries the busbar type belong to
                    // the line.
                    if (el is FamilyInstance fi ? fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid) != null
                        : el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTray)
                        elements.Add(el);
                }
            }

            param = elements;
            return Status.Run();
        }
    }
}
