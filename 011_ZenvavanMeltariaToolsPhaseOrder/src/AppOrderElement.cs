/*
 * Lets the user pick several busbar elements and checks every one before any is changed. It then
 * reorders each element through OrderElement. All of this happens in one Revit transaction wrapped
 * in a transaction group. One Operator carries the state that decides between commit and rollback,
 * so a failed selection or a failed check rolls the transaction back and leaves the model
 * untouched.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System.Collections.Generic;

namespace Zenvavan.Meltaria.Tools.PhaseOrder
{
    public class AppOrderElement : AppBase
    {
        public AppOrderElement() { }

        public override void Execute()
        {
            using (Operator pool = new Operator())
            {
                CachedDocs.RunExt(docs =>
                {
                    // Assimilate at the end merges the inner transaction into the group as a
                    // single undo entry.
                    using (TransactionGroup transactionGroup = new TransactionGroup(docs.Doc, "Порядок фазы элементов"))
                    {
                        transactionGroup.Start();

                        using (Transaction tC = new Transaction(docs.Doc, "save"))
                        {
                            tC.Start();

                            pool.RunOperation(new SelectFittingElements(docs, "Выделите элементы шинопровода для смены порядка нейтрали"), out IEnumerable<Element> collectionElements);
                            if (pool.GetState() == State.Run)
                            {
                                foreach(var element in collectionElements)
                                {
                                    pool.RunOperation(new CheckIsValidSelectionBusbur(docs, element));
                                }

                                // The pool's state is read only after the whole check loop, so one
                                // invalid element cancels the batch before any element is
                                // reordered.
                                if (pool.GetState() != State.Run)
                                {
                                    tC.RollBack();
                                    // Returning here leaves the lambda before Assimilate, so the
                                    // group is ended only by its using block.
                                    return;
                                }

                                foreach (var element in collectionElements)
                                {
                                    // Each selected element is reordered on its own here, with no
                                    // walk into connected elements.
                                    pool.RunOperation(new Cmd.OrderElement(docs, Repo, (FamilyInstance)element));
                                }

                                tC.Commit();
                            }
                            else tC.RollBack();
                        }
                        transactionGroup.Assimilate();
                    }
                });
            }
        }
    }
}
