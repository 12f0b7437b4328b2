/*
 * Walks from a start element only into connected neighbours whose family type carries the busbar
 * type code 110. The walk therefore stops at any neighbour with another code or without the
 * parameter. Each such neighbour is reordered unless CheckNORMAL reports it as across from the
 * instance it was reached from. Visited instances are tracked by id, so each is handled once.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System.Collections.Generic;
using System.Linq;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.PhaseOrder.Cmd
{
    public class OrderPhasesSegment : IOperation
    {
        private readonly Documents docs;
        private readonly IRepository repo;
        private readonly Element element;

        public OrderPhasesSegment(Documents docs, IRepository repo, Element element)
        {
            this.docs = docs;
            this.repo = repo;
            this.element = element;
        }

        public Status Set()
        {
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

                // The null test comes first so AsInteger is never called on a family type that
                // lacks the parameter.
                if (refElement is FamilyInstance fi && fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid) is not null && fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger() == 110 && elements.FirstOrDefault(e => e.Id == fi.Id) == null)
                {
                    using (Operator SubPool = new Operator())
                    {
                        // isAcross is judged against control, the instance the neighbour was
                        // reached from, not against the start element.
                        SubPool.RunOperation(new CheckNORMAL(docs, control, fi), out bool isAcross);
                        if (!isAcross) SubPool.RunOperation(new OrderElement(docs, repo, fi));
                    }

                    // A neighbour is marked visited whether or not it was reordered, and the walk
                    // continues through it either way.
                    elements.Add(fi);

                    CheckRecursive(fi, ref elements);
                }
            }
        }
    }
}
