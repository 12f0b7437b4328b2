/*
 * Lets the user pick a busbar fitting and, after validation, lines the rest of the run up with
 * that fitting's current orientation without turning the fitting itself. It follows the same pool,
 * Transaction and TransactionGroup sequence as the rotate-all command, except that it skips
 * RotateFittingElement.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Service;


namespace Zenvavan.Meltaria.Tools.Rotate
{
    public class AppRotateAllAsSelected : AppBase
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
                            Element eleSegment;pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.SelectFittingElement(docs, "Выберите элемент шинопровода, что бы изменить положение"), out eleSegment);
                            pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.CheckIsValidSelectionBusbur(docs, eleSegment));
                            if (pool.GetState() != Zenvavan.Operation.Utility.State.Run)
                            {
                                trr.RollBack();
                                return;
                            }

                                // The selected element is not cast to FamilyInstance here. Every
                                // element that passed validation goes straight to the height and
                                // width reads and then to CheckAndRotateAllElements2.
                                double heightFromCable, widthFromCable; pool
                                    .RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.GetHeightFromCable(eleSegment), out heightFromCable)
                                    .RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.GetWidthFromCable(eleSegment), out widthFromCable)
                                    .RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.CheckAndRotateAllElements2(docs, pool, Repo, eleSegment, heightFromCable, widthFromCable));
                            trr.Commit();
                        }
                        // Assimilate merges the inner transaction into a single undo step.
                        tr.Assimilate();
                    }
                });
            }
        }
    }
}
