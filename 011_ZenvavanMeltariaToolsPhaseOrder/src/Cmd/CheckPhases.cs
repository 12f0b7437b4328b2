/*
 * Walks depth first from a start family instance through its connected neighbours. Each neighbour
 * is reordered unless CheckNORMAL reports it as across from the instance it was reached from. A
 * visited list shared by the recursion is compared by element id, so each instance is handled once
 * and loops in the connections end. The start element itself is never reordered.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System.Collections.Generic;
using System.Linq;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.PhaseOrder.Cmd
{
    public class CheckPhases : IOperation
    {
        private readonly Documents docs;
        private readonly IRepository repo;
        private readonly FamilyInstance element;

        public CheckPhases(Documents docs, IRepository repo, FamilyInstance element) 
        {
            this.docs = docs;
            this.repo = repo;
            this.element = element;
        }

        public Status Set()
        {
            // Regenerate first so connector references reflect earlier edits in the same
            // transaction.
            docs.Doc.Regenerate();

            // The start element counts as visited, so a neighbour linking back never reorders it.
            List<FamilyInstance> checkedFI = new List<FamilyInstance> { element };

            CheckRecursive(element, ref checkedFI);

            return Status.Run();
        }
        private void CheckRecursive(FamilyInstance control, ref List<FamilyInstance> elements)
        {
            foreach (var conn in Util.GetConnectors(control))
            {
                var refElement = conn.GetReferenceOfConnector();

                // A null reference or a neighbour that is not a family instance fails the pattern
                // and is skipped, as is any instance already in the visited list.
                if (refElement is FamilyInstance fi && elements.FirstOrDefault(e => e.Id == fi.Id) == null)
                {
                    using (Operator SubPool = new Operator())
                    {
                        // A fresh Operator serves each neighbour and its state is never read, so a
                        // failure there does not stop the walk.
                        SubPool.RunOperation(new CheckNORMAL(docs, control, fi), out bool isAcross);
                        if (!isAcross)
                            SubPool.RunOperation(new OrderElement(docs, repo, fi));
                    }

                    // The neighbour is marked visited before recursing, so its own connector
                    // leading back is skipped.
                    elements.Add(fi);

                    CheckRecursive(fi, ref elements);
                }
            }
        }
    }
}
