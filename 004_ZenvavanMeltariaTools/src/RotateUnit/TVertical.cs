/*
 * Models a vertical T busbar piece for the rotate tool. Order flips its Neutral parameter. Rotate
 * swaps the instance to the horizontal T family type and keeps its Neutral value. ConnectorVectors
 * reports a direction at each connector whose connection state matches the request. All three work
 * on the currentBusbar and amperage that UnitBusbar.Create sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Service;
using Zenvavan.Meltaria.Base.Data;
using Element = Autodesk.Revit.DB.Element;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    public class TVertical : UnitBusbar
    {
        public TVertical(FamilyInstance fi) : base(fi)
        { }

        public override void Order(IRepository repo)
        {
            // Any value other than 1, including 0, becomes 1, and 1 becomes 0, so repeated calls
            // alternate between the two.
            Parameter n = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(n.AsInteger() == 1 ? 0 : 1);
        }

        public override void Rotate(IRepository repo)
        {
            // Neutral is read before the type change and written back after it, so the swap to
            // THorisontal leaves the Neutral setting as it was.
            int neutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).AsInteger();

            nextBusBarType = BusbarType.THorisontal;
            SetNextElement(repo, amperage, nextBusBarType);

            currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(neutral);
        }

        public override IEnumerable<Vector> ConnectorVectors(bool isConnected)
        {

            var cons = currentBusbar.GetConnectors();
            if (cons != null && cons.Count > 0)
            {
                var t = currentBusbar.GetTotalTransform();
                var vectors = new List<Vector>();
                // Connectors described as "1" and "2" form the run, and each end points away from
                // the other. Example: "1" at (0,0,0) and "2" at (4,0,0) give (-1,0,0) at "1" and
                // (1,0,0) at "2". If only one of them is found, neither is reported.
                if (cons.FirstOrDefault(e => e.Description == "1") != null)
                {
                    if (cons.FirstOrDefault(e => e.Description == "2") != null)
                    {
                        var first = cons.FirstOrDefault(e => e.Description == "1");
                        var last = cons.FirstOrDefault(e => e.Description == "2");

                        // Keeps only connectors whose connected state equals isConnected: true
                        // lists joined ends and false lists free ones.
                        if (isConnected ? first.IsConnected : !first.IsConnected)
                        {
                            Vector v = new Vector
                            {
                                Direction = (first.Origin - last.Origin).Normalize(),
                                Origin = first.Origin,
                                UpDirection = t.BasisY
                            };
                            vectors.Add(v);
                        }

                        if (isConnected ? last.IsConnected : !last.IsConnected)
                        {
                            Vector v = new Vector
                            {
                                Direction = (last.Origin - first.Origin).Normalize(),
                                Origin = last.Origin,
                                UpDirection = t.BasisY
                            };
                            vectors.Add(v);
                        }
                    }
                }

                // Connector "3" is handled on its own. Its direction runs from the instance origin
                // out to the connector, and it uses BasisX as up instead of BasisY.
                if (cons.FirstOrDefault(e => e.Description == "3") != null)
                {
                    var con = cons.FirstOrDefault(e => e.Description == "3");
                    if (isConnected ? con.IsConnected : !con.IsConnected)
                    {
                        Vector v = new Vector
                        {
                            Direction = (con.Origin - t.Origin).Normalize(),
                            Origin = con.Origin,
                            UpDirection = t.BasisX
                        };
                        vectors.Add(v);
                    }
                }

                // Returns null rather than an empty list when no connector matched, just as it
                // does when the instance has no connectors.
                var result = vectors.Count > 0 ? vectors : null;
                vectors = null;
                return result;
            }
            return null;
        }
    }
}
