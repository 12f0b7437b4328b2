/*
 * Runs one undoable command that lets the user pick a busbar fitting, validates it, turns that
 * fitting, and then brings the rest of the run into line with it. Each step goes through an
 * Operator pool, which chains RunOperation calls and reports through GetState whether the chain is
 * still running. All edits happen in a single Transaction inside a TransactionGroup, and
 * Assimilate folds the group into one undo entry.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Rotate
{
    public class AppRotateAll : AppBase
    {
        public override void Execute()
        {
            using (var pool = new Operator())
            {
                Zenvavan.CachedDocs.RunExt((docs) =>
                {
                    using (TransactionGroup tr = new TransactionGroup(docs.Doc, "Повернуть шинопрод"))
                    {
                        tr.Start();
                        using (Transaction trr = new Transaction(docs.Doc, "save"))
                        {
                            trr.Start();
                            Element eleSegment; pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.SelectFittingElement(docs, "Выберите элемент шинопровода, что бы изменить положение"), out eleSegment);
                            pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.CheckIsValidSelectionBusbur(docs, eleSegment));
                            // Selection or validation failure leaves the pool not Run; rolling
                            // back keeps the model unchanged.
                            if (pool.GetState() != Zenvavan.Operation.Utility.State.Run)
                            {
                                trr.RollBack();
                                return;
                            }

                            // Only a FamilyInstance is rotated; any other element that passed
                            // validation still reaches Commit with nothing changed.
                            var fi = eleSegment as FamilyInstance;
                            if (fi != null)
                            {
                                pool.RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.RotateFittingElement(docs, Repo, fi));
                                // Regenerate makes the rotated geometry current before the height
                                // and width are read from the cable and passed on to
                                // CheckAndRotateAllElements2.
                                docs.Doc.Regenerate();
                                double heightFromCable, widthFromCable; pool
                                    .RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.GetHeightFromCable(eleSegment), out heightFromCable)
                                    .RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.GetWidthFromCable(eleSegment), out widthFromCable)
                                    .RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.CheckAndRotateAllElements2(docs, pool, Repo, eleSegment, heightFromCable, widthFromCable));
                            }
                            trr.Commit();
                        }
                        tr.Assimilate();
                    }
                });
            }
        }
    }
}
