/*
 * Creates one cable tray that joins the two connection points of a busbar element the user picks,
 * all inside one transaction group. The pick is validated, and the element's line name, height and
 * width are read. GetPairElementPoint must then yield exactly two points, each mapped to a
 * neighbouring element. Neighbours of one category are deleted and replaced by the point on their
 * far side. A tray is then created between the lowest and highest point, named, connected, turned
 * to match a neighbouring busbar and passed to RotateCable. Every step runs through one Operator,
 * whose state decides between commit and rollback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.JoinBusbar.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.RotateUnit;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.JoinBusbar
{
    public class AppJoin : AppBase
    {
        public override void Execute()
        {
            using (var pool = new Operator())
            {
                CachedDocs.RunExt(docs =>
                {
                    // The inner transaction is committed and restarted midway, so Assimilate at
                    // the end merges both parts into the single undo step named by this group.
                    using (TransactionGroup transaction = new TransactionGroup(docs.Doc, "Объединить секции"))
                    {
                        transaction.Start();
                        using (Transaction tr = new Transaction(docs.Doc, "save"))
                        {
                            tr.Start();
                            pool.RunOperation(new SelectFittingElement(docs, "Выберите элемент шинопровода для объединения"), out Element ar)
                                .RunOperation(new CheckIsValidSelectionBusbur(docs, ar));
                            // Stops when the pick was cancelled or the validation set a
                            // non-running state, before any parameter of ar is read.
                            if (pool.GetState() != State.Run)
                            {
                                tr.RollBack();
                                return;
                            }
                            // Height is used only by RotateCable; width sizes the tray and also
                            // goes to RotateCable.
                            string name = ar.get_Parameter(M_ParameterSet.LineName.Guid).AsString();
                            double height = ar.get_Parameter(M_ParameterSet.Height.Guid).AsDouble();
                            double width = ar.get_Parameter(M_ParameterSet.Width.Guid).AsDouble();
                            FamilyInstance fa = ar as FamilyInstance;
                            pool.RunOperation(new GetPairElementPoint(docs, fa), out var pairs);
                            // The tray needs exactly two end points; any other count ends the
                            // command with a warning and rolls back.
                            if (pairs == null || pairs.Count != 2)
                            {
                                MessageBox.Show($"Невозможно выполнить объединение трассы в редактируемую систему кабельного лотка.", @"Внимание!");
                                tr.RollBack();
                                return;
                            }
                            pool.RunOperation(poo1 =>
                            {
                                // Edits go to a copy because the loop below reads pairs by index
                                // while entries are being replaced.
                                var copy = new Dictionary<XYZ, Element>(pairs);
                                for (int i = 0; pairs.Values.Count > i; i++)
                                {
                                    // Only neighbours whose category id is -2008130 are replaced;
                                    // every other entry is kept unchanged.
                                    var id = pairs.Values?.ElementAt(i)?.Category.Id.IntegerValue == -2008130 ? pairs.Values.ElementAt(i) : null;
                                    if (id != null)
                                    {
                                        // The neighbour's connector that is not at the shared
                                        // point is its far end. Its origin becomes the new key,
                                        // and Util.GetReferenceOfConnector's result for it becomes
                                        // the value, so the tray will reach past the deleted
                                        // element.
                                        var connectors = Util.GetConnectors(id).FirstOrDefault(e => !e.Origin.IsAlmostEqualTo(pairs.Keys.ElementAt(i)));
                                        var re = Util.GetReferenceOfConnector(connectors);
                                        copy.Remove(copy.ElementAt(i).Key);
                                        copy.Add(connectors.Origin, re);
                                        // Deletion comes after the far connector and its reference
                                        // have been read, since they are taken from this element.
                                        docs.Doc.Delete(id.Id);
                                    }
                                }
                                // The reassignment matters because the CreateCableTray arguments
                                // on the next lines are evaluated only after this RunOperation
                                // returns. They therefore see the replaced points: the lowest-Z
                                // point becomes the start and the highest-Z point the end, with
                                // offset 0.
                                pairs = copy;
                            }).RunOperation(new GetOrCreateConduitType(docs), out CableTrayType conduitType)
                                .RunOperation(new CreateCableTray(docs, conduitType, width, 0, pairs.Keys.OrderBy(e => e.Z).First(), pairs.Keys.OrderBy(e => e.Z).Last()), out CableTray cable)
                                .RunOperation(poo2 =>
                                {
                                    var keyValuePairs = pairs.Keys.OrderBy(e => e.Z);
                                    var start = keyValuePairs.First().Z;
                                    var end = keyValuePairs.Last().Z;
                                    // Overrides the zero offset used at creation with the Z of the
                                    // lowest point, but only where the parameter is writable.
                                    var par = cable.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);
                                    if (par != null && !par.IsReadOnly)
                                    {
                                        par.Set(start);
                                    }
                                }).RunOperation(poo3 =>
                                {
                                    // The commit lets Revit regenerate the new tray before its
                                    // connectors are read and joined. A rollback through tr
                                    // afterwards undoes only the steps that come after this point.
                                    tr.Commit();
                                    tr.Start();
                                    cable.get_Parameter(M_ParameterSet.LineName.Guid).Set(name);
                                    var conns = Util.GetConnectors(cable);
                                    // Connectors of all remaining neighbours are flattened. A tray
                                    // connector is joined to the first one found at the same
                                    // origin, and IsConnected then blocks a second join.
                                    var nextConns = pairs.Values.Where(e => e != null).SelectMany(e => Util.GetConnectors(e));
                                    for (int i = 0; conns.Count > i; i++)
                                    {
                                        var conn = conns.ElementAt(i);
                                        foreach (var connector in nextConns)
                                        {
                                            if (!conn.IsConnected && conn.Origin.IsAlmostEqualTo(connector.Origin))
                                            {
                                                conn.ConnectTo(connector);
                                            }
                                        }
                                    }
                                }).RunOperation(poo4 =>
                                {
                                    // Alignment runs only when the tray's curve normal has a Z
                                    // below 1e-9, which includes negative values. It uses the
                                    // first neighbour whose category id is -2008126.
                                    if (cable.CurveNormal.Z < 0.000000001 && pairs.Count > 0)
                                    {
                                        var conn = pairs.FirstOrDefault(e => e.Value != null && e.Value.Category.Id.IntegerValue == -2008126);
                                        if (conn.Value is FamilyInstance familyInstance)
                                        {
                                            // The connector vector whose origin matches the
                                            // neighbour's key point within 1e-9 supplies the up
                                            // direction and the rotation axis used below.
                                            var vectors = UnitBusbar.Create(familyInstance).ConnectorVectors(true);
                                            if (vectors != null && vectors.Count() > 0)
                                            {
                                                var f = vectors.FirstOrDefault(e => e.Origin.IsAlmostEqualTo(conn.Key, 0.000000001));
                                                if (f != null)
                                                {
                                                    // The first rotation turns the normal onto the up
                                                    // direction about the connector's direction; the
                                                    // second corrects what rounding left.
                                                    if (!f.UpDirection.IsAlmostEqualTo(cable.CurveNormal, 0.000000001))
                                                    {
                                                        ElementTransformUtils.RotateElement(docs.Doc, cable.Id, Line.CreateBound(f.Origin, f.Origin + f.Direction), -AngleBetween(f.UpDirection, cable.CurveNormal, f.Direction));
                                                    }
                                                    if (!f.UpDirection.IsAlmostEqualTo(cable.CurveNormal, 0.000000001))
                                                    {
                                                        ElementTransformUtils.RotateElement(docs.Doc, cable.Id, Line.CreateBound(f.Origin, f.Origin + f.Direction), -AngleBetween(f.UpDirection, cable.CurveNormal, f.Direction));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }).RunOperation(new RotateCable(docs.Doc, cable, height, width));
                            // A stopped chain rolls back; the group, left open, rolls back on dispose.
                            if (pool.GetState() != State.Run)
                            {
                                tr.RollBack();
                                return;
                            }
                            tr.Commit();
                        }
                        transaction.Assimilate();
                    }
                });
            }
        }

        /// <summary>
        /// Angle from norm1 to norm2, negative when that turn is clockwise about the axis.
        /// </summary>
        private double AngleBetween(XYZ norm1, XYZ norm2, XYZ axis)
        {
            // AngleTo returns a value from 0 to π, and the cross product dotted with the axis
            // supplies the sign. For norm1 (1,0,0), norm2 (0,1,0) and axis (0,0,1), the cross is
            // (0,0,1) and the dot is 1, so the result is +π/2; with axis (0,0,-1) the result is
            // −π/2.
            var res = norm1.AngleTo(norm2);
            if (norm1.CrossProduct(norm2).DotProduct(axis) < 0)
                res = -res;
            return res;
        }
    }
}
