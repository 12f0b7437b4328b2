/*
 * Models a horizontal Z busbar piece. Order flips Neutral between 0 and 1. Rotate swaps the
 * instance to the ZVertical type and keeps the Neutral value it had. ConnectorVectors reports
 * vectors for the first two connectors, filtered by connection state, with BasisZ as up.
 */
using System;
using System.Collections.Generic;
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
    public class ZHorisontal : UnitBusbar
    {
        public ZHorisontal(FamilyInstance fi) : base(fi)
        { }

        public override void Order(IRepository repo)
        {
            // Any value other than 1 becomes 1, and 1 becomes 0.
            Parameter n = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(n.AsInteger() == 1 ? 0 : 1);
        }

        public override void Rotate(IRepository repo)
        {
            // Neutral is read before the type change and written unchanged afterwards, so it
            // survives the swap.
            int neutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).AsInteger();

            nextBusBarType = BusbarType.ZVertical;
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

                // Expects at least two connectors, because both are read by index. The first
                // points from the instance origin out to its own position.
                if (isConnected ? cons[0].IsConnected : !cons[0].IsConnected)
                {
                    Vector v = new Vector
                    {
                        Direction = (cons[0].Origin - t.Origin).Normalize(),
                        Origin = cons[0].Origin,
                        UpDirection = t.BasisZ
                    };
                    vectors.Add(v);
                }

                // The second connector's direction is the exact negation of the first's, since it
                // is also built from cons[0] and the instance origin; only its origin is taken
                // from cons[1].
                if (isConnected ? cons[1].IsConnected : !cons[1].IsConnected)
                {
                    Vector v = new Vector
                    {
                        Direction = (t.Origin - cons[0].Origin).Normalize(),
                        Origin = cons[1].Origin,
                        UpDirection = t.BasisZ
                    };
                    vectors.Add(v);
                }
                // Null when neither connector matches the requested state.
                var result = vectors.Count > 0 ? vectors : null;
                vectors = null;
                return result;
            }
            return null;
        }
    }
}
