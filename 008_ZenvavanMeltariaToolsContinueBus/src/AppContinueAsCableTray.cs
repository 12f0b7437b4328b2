/*
 * Lets the user pick a section of a Meltaria busbar line and checks that its line name is
 * registered. Inside one transaction group it then builds a temporary cable tray, sized from the
 * busbar's serial type, and gives it horizontal-bend and tee fitting types taken from the
 * project's busbar fitting symbols. It selects that tray and posts Revit's Rotate command. When
 * the command ends, a handler compares cable trays and fittings against a snapshot taken before
 * posting, stamps the new ones with the line's parameters and rotates them, then restores the
 * selected element's size or amperage. The selData field carries state from Execute into that
 * later handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd;
using Zenvavan.Meltaria.Tools.ContinueBusbar.Model;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Service;
using Zenvavan.Script;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar
{
    public class AppContinueAsCableTray : AppBase
    {
        /// <summary>
        /// Filled by CreateSelectionCableData during Execute and read again in the CommandEnded
        /// handler, after Execute has returned; the handler's finally block checks it for null.
        /// </summary>
        private SelectionCableData selData;
        /// <summary>
        /// Set by GetBusbarLine from the selected element's LineName parameter; a null result stops
        /// the command with a message.
        /// </summary>
        private BusbarLine busbarLine;

        public AppContinueAsCableTray() { }

        public override void Execute()
        {
            // The operator pool carries state through the chained RunOperation calls, and GetState
            // is checked after each stage to decide whether to go on.
            using (var pool = new Operator())
                CachedDocs.RunExt(docs =>
                {
                    CableTray cable = null;
                    // The group gathers the setup transaction so that tg.Assimilate merges it into
                    // one undo entry; an early return disposes the group unassimilated, which in
                    // the Revit API rolls it back.
                    using (var tg = new TransactionGroup(docs.Doc, "Продолжить трассу"))
                    {
                        tg.Start();
                        using (var t = new Transaction(docs.Doc, "save"))
                        {
                            // Each return inside this block leaves t uncommitted, so disposing it
                            // rolls back everything done so far.
                            t.Start();

                            pool.RunOperation(new SelectBusbarLineElement(docs, "Выделите секцию шинопровода Meltaria"), out Element selectedElement);

                            if (selectedElement == null)
                                return;

                            // Validity is reported through the pool state rather than a return
                            // value, hence the state check below.
                            pool.RunOperation(new CheckIsValidSelectionBusbur(docs, selectedElement));

                            if (pool.GetState() != Zenvavan.Operation.Utility.State.Run)
                                return;

                            // The line is looked up by the LineName shared parameter; a missing
                            // parameter gives a null name.
                            var name = selectedElement.get_Parameter(M_ParameterSet.LineName.Guid)?.AsString();
                            pool.RunOperation(new GetBusbarLine(docs.Doc, name), out busbarLine);

                            if (busbarLine == null)
                            {
                                name = selectedElement.get_Parameter(M_ParameterSet.LineName.Guid)?.AsString();

                                // Separates an element that carries no line name from one whose
                                // name is not registered.
                                if (string.IsNullOrEmpty(name))
                                    MessageBox.Show($"Выделеный элемент не является частью трассы \"Meltaria\".", "Внимание!");
                                else
                                {
                                    MessageBox.Show($"Линия шинопровода с именем \"{name}\" не зарегистрирована в программе.", "Внимание!");
                                }

                                return;
                            }

                            // Fitting symbols are fetched for four busbar types; the horizontal
                            // kinds are preferred later and the vertical ones serve as fallbacks.
                            pool.RunOperation(new ClearModel(docs.Doc))
                               .RunOperation(new GetSymbolfittins(docs, BusbarType.Angle), out IEnumerable<FamilySymbol> outHorAngles)
                               .RunOperation(new GetSymbolfittins(docs, BusbarType.Tee), out IEnumerable<FamilySymbol> outTAngles)
                               .RunOperation(new GetSymbolfittins(docs, BusbarType.AngleVert), out IEnumerable<FamilySymbol> vertAngles)
                               .RunOperation(new GetSymbolfittins(docs, BusbarType.TeeVert), out IEnumerable<FamilySymbol> vertTAngles);

                            // A failed stage here, such as missing fitting symbols, means the
                            // project has no Meltaria line to continue from.
                            if (pool.GetState() != Zenvavan.Operation.Utility.State.Run)
                            {
                                MessageBox.Show(
                                    $"В проекте не обнаружено элементов, что бы продолжить построение трассы шинопровода. Используйте приложение \"Meltaria\", что бы построить трассу шинопровода.",
                                    "Внимание!");
                                return;
                            }

                            // selData, the offset and the conduit type feed the two lambdas below,
                            // which run in order: the first creates the temporary tray, the second
                            // assigns its fitting types.
                            pool.RunOperation(new CreateSelectionCableData(selectedElement, pool), out selData)
                               .RunOperation(new GetOffset(selectedElement), out var offset)
                               .RunOperation(new GetOrCreateConduitType(docs), out var cableType)
                               .RunOperation(poo1 =>
                                {
                                    // Cast busbars get a 120 mm section and all others 125 mm; the
                                    // same value is passed as both width and height, so the tray
                                    // is square.
                                    var diam = selData.SelectionBusbar.SerialType == SerialType.Cast ? Util.MmToFoot(120d) : Util.MmToFoot(125d);
                                    poo1.RunOperation(new SetCableTraySIZES(docs, diam))
                                       .RunOperation(new CreateTempConduit(docs, cableType, diam, diam, offset), out cable);
                                })
                               .RunOperation(poo =>
                                {
                                    // If the project has no horizontal angle symbol the vertical
                                    // one is used, and likewise for tees.
                                    var outHorAngle = outHorAngles?.FirstOrDefault() ?? vertAngles?.FirstOrDefault();
                                    var outTAngle = outTAngles?.FirstOrDefault() ?? vertTAngles?.FirstOrDefault();

                                    poo.RunOperation(new SetCurveTypeToCable(docs, cable, BuiltInParameter.RBS_CURVETYPE_DEFAULT_HORIZONTAL_BEND_PARAM, outHorAngle.Id))
                                       .RunOperation(new SetCurveTypeToCable(
                                                         docs, cable, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM, outTAngle.Id));
                                });

                            // The tray must be committed to the model before the posted command
                            // can select and rotate it.
                            t.Commit();
                        }

                        // PostAddConduit runs outside t but inside the group, so only its setup is
                        // merged; the rotation itself happens later.
                        pool.RunOperation(poo => { PostAddConduit(docs, cable, selData.NameLine, pool); });
                        tg.Assimilate();
                    }
                });
        }

        /// <summary>
        /// Snapshots existing tray and fitting ids, selects the temporary tray and posts Rotate.
        /// Posted commands run only after the current API call returns, so all work after the
        /// rotation is done in the CommandEnded handler with its own transaction.
        /// </summary>
        private void PostAddConduit(CachedDocs.Documents docs, CableTray cable, string name, IOperator pool)
        {
            // Taken before rotating so the handler can tell which trays and fittings the command
            // added.
            var cables = new FilteredElementCollector(docs.Doc)
                        .OfCategory(BuiltInCategory.OST_CableTray)
                        .OfClass(typeof(CableTray))
                        .ToElementIds();

            var fittings = new FilteredElementCollector(docs.Doc)
                          .OfCategory(BuiltInCategory.OST_CableTrayFitting)
                          .OfClass(typeof(FamilyInstance))
                          .ToElementIds();

            // Rotate acts on the current selection, so the temporary tray is selected first.
            docs.Selection.SetElementIds(new List<ElementId> { cable.Id });

            var commandId = RevitCommandId.LookupPostableCommandId(PostableCommand.Rotate);

            new RevitCommandEndedMonitor(docs.Uiapp).CommandEnded +=
                delegate
                {
                    using (var t = new Transaction(docs.Doc, "Назначить характеристики"))
                    {
                        var new_cables = new FilteredElementCollector(docs.Doc)
                                        .OfCategory(BuiltInCategory.OST_CableTray)
                                        .OfClass(typeof(CableTray))
                                        .ToElements();

                        var new_fitts = new FilteredElementCollector(docs.Doc)
                                       .OfCategory(BuiltInCategory.OST_CableTrayFitting)
                                       .OfClass(typeof(FamilyInstance))
                                       .Cast<FamilyInstance>();

                        // The temporary tray is removed from the current list by integer id so it
                        // is not treated as a new segment; if it is absent, Remove just returns
                        // false.
                        new_cables.Remove(new_cables.FirstOrDefault(e => e.Id.IntegerValue == cable.Id.IntegerValue));

                        // With no line name the handler leaves before starting the transaction, so
                        // nothing is stamped or restored.
                        if (string.IsNullOrEmpty(name))
                            return;

                        t.Start();
                        try
                        {
                            PostProcessingBusbar(docs, pool, cables, fittings, new_cables, new_fitts);
                        }
                        finally
                        {
                            // Runs even if post-processing throws. A selected cable tray gets its
                            // saved width and height back, and any other element gets the busbar
                            // amperage code written to its Amperage parameter; failures here, such
                            // as an unset OldWidth, are swallowed.
                            if (selData != null)
                                try
                                {
                                    if (selData.SelectionElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTray)
                                    {
                                        selData.SelectionElement.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(selData.OldWidth.Value);
                                        selData.SelectionElement
                                               .get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM)
                                               .Set(selData.OldHeight.Value);
                                    }
                                    else
                                    {
                                        selData.SelectionElement.get_Parameter(M_ParameterSet.Amperage.Guid)
                                               .Set((double)(int)selData.SelectionBusbar.AmperageType);
                                    }
                                }
                                catch
                                {
                                    // ignored
                                }

                            // ClearModel runs again before the commit, as at the start of Execute.
                            pool.RunOperation(new ClearModel(docs.Doc));
                            t.Commit();
                        }
                    }
                };

            docs.Uiapp.PostCommand(commandId);
        }

        /// <summary>
        /// Returns true only when a fitting carrying the line name is found for the first new tray.
        /// If that fitting is absent, a step does not run, or anything throws, the result stays
        /// false and nothing is stamped.
        /// </summary>
        private bool PostProcessingBusbar(
            CachedDocs.Documents docs, IOperator pool, IEnumerable<ElementId> o_cable, IEnumerable<ElementId> o_fitts, IEnumerable<Element> n_cables,
            IEnumerable<FamilyInstance> n_fitts)
        {
            try
            {
                var result = false;
                pool.RunOperation(new GetNewCables(o_cable, n_cables), out var new_cables)
                    .RunOperation(new GetNewFittings(o_fitts, n_fitts), out var new_fitts)
                    .RunOperation(new GetFittingWithLineName(docs, new_cables?.FirstOrDefault()), out var fi_old)
                    .RunOperation(
                         poo =>
                         {
                             if (fi_old != null)
                             {
                                 foreach (var fi in new_fitts)
                                 {
                                     // Every new fitting receives the busbar's line name,
                                     // amperage, IP type, and cast and copper flags as numbers, so
                                     // it joins the selected line.
                                     fi.get_Parameter(M_ParameterSet.LineName.Guid).Set(selData.NameLine);
                                     fi.get_Parameter(M_ParameterSet.Amperage.Guid).Set((double)(int)selData.SelectionBusbar.AmperageType);
                                     fi.get_Parameter(M_ParameterSet.IpType.Guid).Set((int)selData.SelectionBusbar.ProtectionType);
                                     fi.get_Parameter(M_ParameterSet.CastBusbar.Guid).Set(selData.SelectionBusbar.SerialType == SerialType.Cast ? 1 : 0);

                                     fi.get_Parameter(M_ParameterSet.Copper.Guid)
                                       .Set(selData.SelectionBusbar.MaterialType == MaterialType.Copper ? 1 : 0);
                                 }

                                 // Regenerate applies the fitting parameter changes before the
                                 // trays are stamped and the rotation check reads the model.
                                 docs.Doc.Regenerate();

                                 foreach (var ic in new_cables)
                                     ic.get_Parameter(M_ParameterSet.LineName.Guid)?.Set(selData.NameLine);

                                 // The rotation check uses the found fitting as reference and the
                                 // height and width captured from the selected element.
                                 pool.RunOperation(
                                     new Rotate.Cmd.CheckAndRotateAllElements2(
                                         docs, pool, Repo, fi_old, selData.SelHeight.Value, selData.SelWidth.Value));

                                result = true;
                            }
                            else
                                result = false;
                        });

                return result;
            }
            catch
            {
                return false;
            }
        }
    }
}
