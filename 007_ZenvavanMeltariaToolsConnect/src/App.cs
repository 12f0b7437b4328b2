/*
 * Lets the user pick two cable tray sections or fittings and joins them at one pair of matching
 * connectors, as a single undo step. Execute collects each element's non-utility connectors and
 * passes them to MoveElementR1, which moves the second element into line with the first. It then
 * looks for a pair of connectors whose origins coincide. If it joins a pair, SetName copies the
 * line name across and the work is kept; if not, everything, including the move, is rolled back
 * and a warning is shown.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Zenvavan.Meltaria.Tools.Connect
{
    public class App : AppBase
    {
        public override void Execute()
        {
            CachedDocs.RunExt(docs =>
            {
                Reference s0 = null;
                Reference s1 = null;
                // Any exception from either pick, such as the user cancelling, ends the command
                // silently before any transaction starts.
                try
                {
                    s0 = docs.Selection.PickObject(ObjectType.Element, new PickFilter(new BuiltInCategory[]
                    {
                        BuiltInCategory.OST_CableTrayFitting,
                        BuiltInCategory.OST_CableTray,
                    }),
                    "Выберите первую секцию Meltaria");
                    // Highlights the first pick so it stays visible while the second is chosen.
                    docs.Selection.SetElementIds(new ElementId[] { s0.ElementId });
                    s1 = docs.Selection.PickObject(ObjectType.Element, new PickFilter(new BuiltInCategory[]
                    {
                        BuiltInCategory.OST_CableTrayFitting,
                        BuiltInCategory.OST_CableTray,
                    }),
                    "Выберите вторую секцию Meltaria");
                }
                catch { return; }
                try
                {                
                    if (s0 != null && s1 != null)
                    {
                        var e0 = docs.Doc.GetElement(s0);
                        var e1 = docs.Doc.GetElement(s1);

                        // Utility connectors are left out, so only connectors that can form a
                        // physical join are considered.
                        var cns0 = Util.GetConnectors(e0).Where(e => !e.Utility);
                        var cns1 = Util.GetConnectors(e1).Where(e => !e.Utility);

                        var status = false;

                        // On success, Assimilate merges the group into one undo step; RollBack
                        // also discards the move and any deletion made by MoveElementR1.
                        using (var mutiTransaction = new TransactionGroup(docs.Doc, "Соединить элементы"))
                        {
                            mutiTransaction.Start();
                            using (var transactionConnectWires = new Transaction(docs.Doc, "Соединить элементы"))
                            {
                                transactionConnectWires.Start();
                                //Перемещение элемента для облегчения соединения.
                                MoveElementR1(docs, cns0, cns1);

                                // At most one connection is made: once connector0 is joined,
                                // IsConnected turns true, so the inner loop skips the remaining
                                // candidates, and the outer loop stops on status.
                                for (var i = 0; cns0.Count() > i; i++)
                                {
                                    if (status)
                                        break;
                                    var connector0 = cns0.ElementAt(i);
                                    for (var u = 0; cns1.Count() > u; u++)
                                    {
                                        var connector1 = cns1.ElementAt(u);

                                        // Origins must coincide within the default tolerance,
                                        // which is why the alignment move runs first.
                                        if (connector0.Origin.IsAlmostEqualTo(connector1.Origin) && !connector0.IsConnected)
                                        {
                                            connector0.ConnectTo(connector1);
                                            status = true;
                                        }
                                    }
                                }
                                if (status)
                                {
                                    SetName(docs.Doc, e0, e1);
                                    transactionConnectWires.Commit();
                                }
                                else
                                {
                                    transactionConnectWires.RollBack();
                                }
                            }
                            if (status)
                            {
                                mutiTransaction.Assimilate();
                            }
                            else
                            {
                                mutiTransaction.RollBack();
                            }
                        }
                        if (!status) MessageBox.Show("Выбранные элементы не могут быть соеденены.", "Внимание!");
                    }
                }
                catch (Exception e) { MessageBox.Show(e.GetBaseException() + e.Message + e.StackTrace); }
            });
        }

        /// <summary>
        /// Copies the first element's LineName text onto the second, unless either type's busbar
        /// type parameter equals RRLMN. A missing type or parameter gives null, which does not
        /// match RRLMN; if e1 has no LineName parameter, nothing is written.
        /// </summary>
        private void SetName(Document doc, Element e0, Element e1)
        {
            var t0 = doc.GetElement(e0.GetTypeId()) as ElementType;
            var t1 = doc.GetElement(e1.GetTypeId()) as ElementType;

            var busType0 = t0?.get_Parameter(M_ParameterSet.BusbarType.Guid)?.AsInteger();
            var busType1 = t1?.get_Parameter(M_ParameterSet.BusbarType.Guid)?.AsInteger();

            if (busType0 == (int)BusbarType.RRLMN || busType1 == (int)BusbarType.RRLMN) return;

            var name = e0.get_Parameter(M_ParameterSet.LineName.Guid)?.AsString();
            e1.get_Parameter(M_ParameterSet.LineName.Guid)?.Set(name);
        }

        private void MoveElementR1(CachedDocs.Documents docs, IEnumerable<Connector> cns0, IEnumerable<Connector> cns1)
        {
            // A zero translation, so OfVector returns each BasisZ unchanged.
            var ident = Transform.CreateTranslation(XYZ.Zero);
            var elements0 = new List<Element>();
            var elements1 = new List<Element>();

            foreach (var connector0 in cns0)
                elements0.Add(Util.GetReferenceOfConnector(connector0));

            foreach (var connector1 in cns1)
                elements1.Add(Util.GetReferenceOfConnector(connector1));

            // Deletes the first element returned for connectors of both elements, if it is a
            // CableTray, so the two sections no longer have that piece between them.
            foreach (var element in elements0)
            {
                if (elements1.FirstOrDefault(e => e?.Id == element?.Id) is CableTray)
                {
                    docs.Doc.Delete(element.Id);
                    break;
                }
            }

            // The anchor is an unconnected connector on the first element; the first connector on
            // the second element whose Z axis points exactly opposite, that is, facing it, decides
            // the move.
            foreach (var connector0 in cns0)
            {
                if (!connector0.IsConnected)
                {
                    var norm0 = ident.OfVector(connector0.CoordinateSystem.BasisZ);
                    foreach (var connector1 in cns1)
                    {
                        var norm1 = ident.OfVector(connector1.CoordinateSystem.BasisZ);
                        if (norm0.IsAlmostEqualTo(norm1.Negate(), 1E-9))
                        {
                            // Moves the whole second element by the offset between the origins.
                            // For example, connector0 at (10,0,0) and connector1 at (12,0,0) give
                            // (-2,0,0), so connector1 lands on connector0.
                            ElementTransformUtils.MoveElement(docs.Doc, connector1.Owner.Id, connector0.Origin - connector1.Origin);
                            return;
                        }
                    }
                }
            }
        }
    }
}
