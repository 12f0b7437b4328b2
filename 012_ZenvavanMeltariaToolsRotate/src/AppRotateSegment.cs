/*
 * Lets the user pick an element on a straight busbar segment and turns it in one undo step. A
 * family-instance fitting is rotated first, and RotateSegmentElements then brings the rest of its
 * segment along. A cable-tray element is rotated on its own through RotateCableElement.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Rotate
{
    public class AppRotateSegment : AppBase
    {
        public override void Execute()
        {
            using (var pool = new Operator())
            {
                Zenvavan.CachedDocs.RunExt((docs) =>
                {
                    using (TransactionGroup tr = new TransactionGroup(docs.Doc, "Повернуть сегмент"))
                    {
                        tr.Start();
                        using (Transaction trr = new Transaction(docs.Doc, "save"))
                        {
                            trr.Start();
                            Element eleSegment; pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.SelectBusbarLineElement(docs, "Выберите элемент шинопровода на прямом сегменте, что бы изменить положение"), out eleSegment);
                            pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.CheckIsValidSelectionBusbur(docs, eleSegment));
                            // Stops before any rotation if either the pick or the check failed.
                            if (pool.GetState() != Zenvavan.Operation.Utility.State.Run)
                            {
                                trr.RollBack();
                                return;
                            }

                            var fi = eleSegment as FamilyInstance;
                            if (fi != null)
                            {
                                // These calls are chained on the pool, so the segment step runs
                                // only after the fitting has been turned.
                                pool.RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.RotateFittingElement(docs, Repo, fi))
                                    .RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.RotateSegmentElements(docs, Repo, fi));
                            }
                            else if (eleSegment.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_CableTray)
                            {
                                pool.RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.RotateCableElement(docs, Repo, eleSegment));
                            }

                            // Elements that are neither fittings nor cable trays fall through to
                            // Commit with no change.
                            trr.Commit();
                        }
                        tr.Assimilate();
                    }
                });
            }
        }
    }
}
