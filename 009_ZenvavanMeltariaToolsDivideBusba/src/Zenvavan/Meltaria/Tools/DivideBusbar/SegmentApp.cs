/*
 * Replaces cable trays with straight busbar segments: SegmentApp handles the picked tray, and
 * AllTrackApp handles every cable tray of its track. Both read the tray's LineName parameter to
 * find its BusbarLine and resolve the straight busbar symbol through GetSymbol. They then call
 * PlaceBusbars for each tray, which chains the placement operations, connects the segments and
 * deletes the tray. If the tray was attached to another element, CheckAndRotateAllElements2 runs
 * from that element with its Height and Width. All edits happen in one Transaction inside a
 * TransactionGroup that Assimilate folds into a single undo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.Exceptions;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.DivideBusbar.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.Rotate.Cmd;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using static Zenvavan.Service.Util;

namespace Zenvavan.Meltaria.Tools.DivideBusbar
{
    public class SegmentApp : AppBase
    {
        public override void Execute()
        {
            using (var pool = new Operator())
            {
                CachedDocs.RunExt(
                    docs =>
                        {
                            // If the code leaves these using blocks without Commit or Assimilate,
                            // disposing them rolls back the Revit transaction and the group.
                            using (var divide = new TransactionGroup(docs.Doc, "Разделить сегмент"))
                            {
                                divide.Start();

                                using (var t = new Transaction(docs.Doc, "divide"))
                                {
                                    t.Start();

                                    ElementId staightId = null;
                                    FamilySymbol staightSymbol = null;

                                    // An empty selection yields a null cable, so the empty
                                    // transaction is rolled back and nothing changes.
                                    pool.RunOperation(new SelectCable(docs), out CableTray cable);
                                    if (cable == null)
                                    {
                                        t.RollBack();
                                        return;
                                    }

                                    // The null-conditional call gives a null name instead of
                                    // throwing when the tray has no LineName parameter.
                                    var busbarName = cable.get_Parameter(M_ParameterSet.LineName.Guid)
                                        ?.AsString();

                                    pool.RunOperation(new GetBusbarLine(docs.Doc, busbarName), out BusbarLine busbar);
                                    // No RollBack is called here; the open transaction and group
                                    // are discarded when their using blocks dispose them.
                                    if (busbar == null)
                                    {
                                        MessageBox.Show(string.Format("Выделеный элемент не является частью трассы \"Meltaria\"."), "Внимание!");
                                        return;
                                    }

                                    Element fi_old = null;

                                    pool.RunOperation(new GetCableConnectors(cable), out IEnumerable<Connector> cableConectors);
                                    // The attached element must be found now, because
                                    // ConnectBusbars later deletes the tray and its connectors.
                                    // fi_old is the first non-null result of
                                    // GetReferenceOfConnector over the tray's connectors.
                                    var connectedFamilyInstance = cableConectors.Select(e => GetReferenceOfConnector(e))
                                        ?.Where(e => e != null);
                                    if (connectedFamilyInstance != null && connectedFamilyInstance.Count() > 0)
                                    {
                                        fi_old = connectedFamilyInstance.First();
                                    }
                                    // The lambda writes the captured locals, so staightSymbol is
                                    // set when this operation returns. It is null if the element
                                    // is not a FamilySymbol.
                                    pool.RunOperation(poo =>
                                        {
                                            staightId = GetSymbol(docs, cable, busbar);
                                            staightSymbol = docs.Doc.GetElement(staightId) as FamilySymbol;
                                        });
                                    // The returned instances are not kept; placing and connecting
                                    // the segments and deleting the tray all happen inside this
                                    // call.
                                    PlaceBusbars(docs, staightSymbol, cable, cableConectors, busbar, fi_old);

                                    if (fi_old != null)
                                    {
                                        // Committing and restarting the same transaction puts the
                                        // placed and connected busbars into the model before
                                        // CheckAndRotateAllElements2 runs. Both transactions stay
                                        // inside the group.
                                        t.Commit();
                                        t.Start();
                                        // get_Parameter returns null if fi_old lacks the Height or
                                        // Width parameter, and AsDouble then throws. The values
                                        // are in Revit internal units.
                                        pool.RunOperation(
                                            new CheckAndRotateAllElements2(
                                                docs, pool,
                                                Repo,
                                                fi_old,
                                                fi_old.get_Parameter(M_ParameterSet.Height.Guid)
                                                    .AsDouble(),
                                                fi_old.get_Parameter(M_ParameterSet.Width.Guid)
                                                    .AsDouble()));
                                    }

                                    t.Commit();
                                }
                                // Assimilate merges the group's transactions into one undo entry
                                // named after the group.
                                divide.Assimilate();
                            }
                        });
            }
        }


        /// <summary>
        /// GetBaseBusbar takes the straight busbar from Repo, and LoadFamilyAndGetItSymbolIds loads
        /// it into the document. The method returns the first loaded symbol id, or null if none.
        /// </summary>
        protected internal ElementId GetSymbol(CachedDocs.Documents docs,CableTray cable, BusbarLine busbar)
        {
            using (var pool = new Operator())
            {
                pool
                    .RunOperation(new GetBaseBusbar(Repo, BusbarType.Straight), out var staightBusbar)
                    .RunOperation(new LoadFamilyAndGetItSymbolIds(docs.Doc, new[] { staightBusbar }),
                        out IEnumerable<ElementId> staightSymbolElId);
                return staightSymbolElId.FirstOrDefault();
            }
        }

        protected internal IEnumerable<FamilyInstance> PlaceBusbars(CachedDocs.Documents docs, FamilySymbol symbol,
            CableTray cable, IEnumerable<Connector> cableConectors,
            BusbarLine busbar, Element old)
        {
            using (var pool = new Operator())
            {
                IEnumerable<FamilyInstance> insts;
                int? neutral = null;
                // The operations pass data forward through out variables. The single created
                // instance goes to RotateBusbar3 and GetBusbars. The lengths from GetLenghts feed
                // both GetBusbars and the positioning step, and insts is replaced by that step's
                // output before ConnectBusbars runs. In this object creation, PlaceBusbars names
                // the operation class from the Cmd namespace, because new only looks up types.
                pool
                    .RunOperation(
                        new CreateBusbar(docs, symbol, busbar.AmperageType), out var instance)
                    .RunOperation(new RotateBusbar3(docs,
                            instance, cableConectors, cable, busbar))
                    .RunOperation(new GetLenghts(cableConectors, busbar.SerialType), out var lenghts)
                    .RunOperation(new GetBusbars(docs, instance, lenghts), out insts)
                    .RunOperation(new PlaceBusbars(cableConectors, instance, insts, lenghts), out insts)
                    .RunOperation(new ConnectBusbars(cableConectors, insts), out var connectors)
                    .RunOperation(poo =>
                    {
                        // Each final segment receives the line's parameters through
                        // SetParametersToBusbar.
                        if (busbar != null)
                        {
                                foreach (var fi in insts)
                                {
                                    poo.RunOperation(new SetParametersToBusbar(fi, busbar));
                                    if (neutral.HasValue)
                                    {
                                        fi.get_Parameter(M_ParameterSet.Neutral.Guid).Set(neutral.Value);
                                    }
                                }
                        }
                    });

                // insts holds the output of the positioning step, which is the same set that
                // ConnectBusbars connected.
                return insts;
            }
        }
    }

    /// <summary>
    /// Follows the same flow as SegmentApp.Execute, repeated for each cable tray that
    /// GetAllBusbarElements returns for the selected tray.
    /// </summary>
    public class AllTrackApp : SegmentApp
    {
        public override void Execute()
        {
            using (var pool = new Operator())
            {
                CachedDocs.RunExt(
                    docs =>
                        {
                            using (var divide = new TransactionGroup(docs.Doc, "Разделить шинопровод"))
                            {
                                divide.Start();

                                using (var t = new Transaction(docs.Doc, "divide"))
                                {
                                    t.Start();

                                    ElementId staightId = null;
                                    FamilySymbol staightSymbol = null;

                                    pool.RunOperation(new SelectCable(docs), out CableTray cable);
                                    if (cable == null)
                                    {
                                        t.RollBack();
                                        return;
                                    }

                                    var busbarName = cable.get_Parameter(M_ParameterSet.LineName.Guid)
                                        ?.AsString();

                                    pool.RunOperation(new GetBusbarLine(docs.Doc, busbarName), out BusbarLine busbar);
                                    if (busbar == null)
                                    {
                                        MessageBox.Show(string.Format("Выделеный элемент не является частью трассы \"Meltaria\"."), "Внимание!");
                                        return;
                                    }
                                    // Overwritten on every loop pass, so it holds the connectors
                                    // of the tray currently being processed.
                                    IEnumerable<Connector> cableConectors = null;

                                    Element fi_old = null;

                                    // The symbol is resolved once, before the track is collected,
                                    // and all trays share it.
                                    pool.RunOperation(poo =>
                                        {
                                            staightId = GetSymbol(docs, cable, busbar);
                                            staightSymbol = docs.Doc.GetElement(staightId) as FamilySymbol;
                                        })

                                        .RunOperation(new GetAllBusbarElements(docs, Repo, cable), out var track)
                                        .RunOperation(poo =>
                                        {
                                            if (track != null && track.Count() > 0)
                                            {
                                                // Only elements in the cable tray category are cast
                                                // and processed; other track elements are left
                                                // untouched.
                                                foreach (CableTray item in track.Where(e => e.Category.Id.IntegerValue == (int) BuiltInCategory.OST_CableTray))
                                                {
                                                    poo.RunOperation(new GetCableConnectors(item), out cableConectors);
                                                    // fi_old comes from the first tray that has an
                                                    // attached element and is kept for the rest of the
                                                    // track, so the rotation check starts from that
                                                    // element once.
                                                    if (fi_old == null)
                                                    {
                                                    var connectedFamilyInstance = cableConectors.Select(e => GetReferenceOfConnector(e))
                                                    ?.Where(e => e != null);
                                                        if (connectedFamilyInstance != null && connectedFamilyInstance.Count() > 0)
                                                        {
                                                            fi_old = connectedFamilyInstance.First();
                                                        }
                                                    }
                                                    // Each call deletes its tray through ConnectBusbars
                                                    // after placing that tray's segments.
                                                    PlaceBusbars(docs, staightSymbol, item, cableConectors, busbar, fi_old);
                                                }
                                            }
                                        });


                                    // Here the rotation check runs in the same open transaction,
                                    // without the intermediate commit used in SegmentApp.
                                    if (fi_old != null)
                                    {
                                        pool.RunOperation(
                                            new CheckAndRotateAllElements2(
                                                    docs, pool,
                                                    Repo,
                                                    fi_old,
                                                    fi_old.get_Parameter(M_ParameterSet.Height.Guid).AsDouble(),
                                                    fi_old.get_Parameter(M_ParameterSet.Width.Guid).AsDouble()));
                                    }

                                    t.Commit();
                                }
                                // The changes for the whole track become one undo entry.
                                divide.Assimilate();
                            }
                        });
            }
        }
    }
}
