/*
 * Reorders the phases of one picked busbar element, then hands it to the rotation pass for its
 * connected run. Both steps run in one transaction merged into a transaction group. The selection
 * and its check share one Operator, and if its state is no longer Run the transaction is rolled
 * back before anything changes. After OrderElement the document is regenerated, so the height and
 * width read from the element reflect the reorder. Those two sizes, the pool and the repository
 * feed CheckAndRotateAllElements2.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.Rotate;
using Zenvavan.Meltaria.Tools.Rotate.Cmd;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.PhaseOrder
{
    public class AppOrderPhasesByTZ : AppBase
    {
        public AppOrderPhasesByTZ() { }

        public override void Execute()
        {
            using (Operator pool = new Operator())
            {
                CachedDocs.RunExt(docs =>
                {
                    using (TransactionGroup transactionGroup = new TransactionGroup(docs.Doc, "Порядок фазы шинопровода"))
                    {
                        transactionGroup.Start();

                        using (Transaction tC = new Transaction(docs.Doc, "save"))
                        {
                            tC.Start();

                            pool.RunOperation(new SelectFittingElement(docs, "Выберите элемент шинопровода для смены порядка нейтрали"), out Element element);
                            pool.RunOperation(new CheckIsValidSelectionBusbur(docs, element));
                            if (pool.GetState() != State.Run)
                            {
                                tC.RollBack();
                                return;
                            }

                            // A valid element that is not a family instance is committed with no
                            // change.
                            if (element is FamilyInstance fi)
                            {
                                pool.RunOperation(new Cmd.OrderElement(docs, Repo, fi));
                                docs.Doc.Regenerate();

                                pool.RunOperation(new GetHeightFromCable(element), out double H);
                                pool.RunOperation(new GetWidthFromCable(element), out double W);
                                pool.RunOperation(new CheckAndRotateAllElements2(docs, pool, Repo, element, H, W));
                            }

                            // Commit happens whatever state the reorder and rotation operations
                            // leave in the pool.
                            tC.Commit();
                        }
                        transactionGroup.Assimilate();
                    }
                });
            }
        }
    }
}
