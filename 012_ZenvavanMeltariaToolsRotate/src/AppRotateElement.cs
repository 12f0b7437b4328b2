/*
 * Rotates every busbar element in a user selection in one undo step. The whole selection is
 * validated first, and an element is turned only if the pool is still running. Family-instance
 * fittings go through RotateFittingElement, cable-tray segments go through RotateCableElement, and
 * all other elements are skipped.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Zenvavan.Operation;
using Zenvavan.Service;
using Zenvavan.Meltaria.Tools.Model;

namespace Zenvavan.Meltaria.Tools.Rotate
{
    public class AppRotateElement : AppBase
    {
        public override void Execute()
        {
            using (var pool = new Operator())
            {
                Zenvavan.CachedDocs.RunExt((docs) =>
                {
                    using (TransactionGroup tr = new TransactionGroup(docs.Doc, "Повернуть элементы"))
                    {
                        tr.Start();
                        using (Transaction trr = new Transaction(docs.Doc, "save"))
                        {
                            trr.Start();
                            IEnumerable<Element> eleExisting;
                            pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.SelectBusbarLineElements(docs, "Выделите элементы шинопровода, что бы изменить положение"), out eleExisting);
                            // A failed selection leaves the pool not running, and the else branch
                            // then rolls back so the model stays untouched.
                            if (pool.GetState() == Zenvavan.Operation.Utility.State.Run)
                            {
                                foreach (var item in eleExisting)
                                {
                                    // Every element is checked before any is rotated, so a single
                                    // invalid element stops the whole batch instead of leaving it
                                    // half rotated.
                                    pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.CheckIsValidSelectionBusbur(docs, item));
                                }
                                if (pool.GetState() != Zenvavan.Operation.Utility.State.Run)
                                {
                                    trr.RollBack();
                                    return;
                                }
                                foreach (var item in eleExisting)
                                {
                                    var fi = item as FamilyInstance;
                                    if (fi != null)
                                    {
                                        pool.RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.RotateFittingElement(docs, Repo, fi));
                                    }
                                    else
                                    {
                                        // Elements that are not family instances are matched by
                                        // category id against OST_CableTray; elements of other
                                        // categories are left as they are.
                                        if (item.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_CableTray)
                                        {
                                            pool.RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.RotateCableElement(docs, Repo, item));
                                        }
                                    }
                                }
                                trr.Commit();
                            }
                            else
                            {
                                trr.RollBack();
                            }
                        }
                        // Reached on both the commit and the rollback path; after a rollback the
                        // group has nothing to merge.
                        tr.Assimilate();
                    }
                });
            }
        }
    }
}
