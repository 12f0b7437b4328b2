/*
 * Walks depth first from a start element through connected family instances and applies
 * OrderElement to every neighbour it reaches. No CheckNORMAL test is made, so the whole connected
 * run is reordered except the start element. Visited instances are tracked by element id in one
 * list shared by the recursion, so each is handled once even when connections form a loop.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System.Collections.Generic;
using System.Linq;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.PhaseOrder.Cmd
{
    public class OrderPhasesByTZ : IOperation
    {
        private readonly Documents docs;
        private readonly IRepository repo;
        private readonly Element element;

        public OrderPhasesByTZ(Documents docs, IRepository repo, Element element)
        {
            this.docs = docs;
            this.repo = repo;
            this.element = element;
        }

        public Status Set()
        {
            // Regenerate first so the connections and parameters read during the walk are current.
            docs.Doc.Regenerate();

            // The start element counts as visited, so a neighbour linking back never reorders it.
            List<FamilyInstance> checkedFI = new List<FamilyInstance> { element as FamilyInstance };

            CheckRecursive(element as FamilyInstance, ref checkedFI);

            return Status.Run();
        }
        private void CheckRecursive(FamilyInstance control, ref List<FamilyInstance> elements)
        {
            foreach (var conn in control.GetConnectors())
            {
                var refElement = conn.GetReferenceOfConnector();

                if (refElement is FamilyInstance fi && elements.FirstOrDefault(e => e.Id == fi.Id) == null)
                {
                    using (Operator SubPool = new Operator())
                    {
                        // The sub-operator's result is never read, so a failed reorder does not
                        // stop the walk.
                        SubPool.RunOperation(new OrderElement(docs, repo, fi));
                    }

                    elements.Add(fi);

                    CheckRecursive(fi, ref elements);
                }
            }
        }
    }
}
