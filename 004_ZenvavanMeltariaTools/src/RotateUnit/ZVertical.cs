/*
 * Models a vertical Z busbar piece. Order flips Neutral. Rotate swaps the instance to the
 * ZHorisontal type and writes the opposite of the old Neutral value. ConnectorVectors reports
 * vectors for the first two connectors, filtered by connection state, using BasisY as up.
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
    public class ZVertical : UnitBusbar
    {
        public ZVertical(FamilyInstance fi) : base(fi)
        { }

        public override void Order(IRepository repo)
        {
            // Any value other than 1 becomes 1, and 1 becomes 0.
            Parameter n = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(n.AsInteger() == 1 ? 0 : 1);
        }

        public override void Rotate(IRepository repo)
        {
            // Unlike ZHorisontal.Rotate, the value written after the swap is inverted: 1 becomes 0
            // and anything else becomes 1, so rotating this piece also toggles Neutral.
            int neutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).AsInteger();

            nextBusBarType = BusbarType.ZHorisontal;
            SetNextElement(repo, amperage, nextBusBarType);

            currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(neutral == 1 ? 0 : 1);
        }

        public override IEnumerable<Vector> ConnectorVectors(bool isConnected)
        {
            var cons = currentBusbar.GetConnectors();
            if (cons != null && cons.Count > 0)
            {
                var t = currentBusbar.GetTotalTransform();
                var vectors = new List<Vector>();

                // The first connector points from the instance origin out to its own position. At
                // least two connectors are expected, because cons[1] is read by index.
                if (isConnected ? cons[0].IsConnected : !cons[0].IsConnected)
                {
                    Vector v = new Vector
                    {
                        Direction = (cons[0].Origin - t.Origin).Normalize(),
                        Origin = cons[0].Origin,
                        UpDirection = t.BasisY
                    };
                    vectors.Add(v);
                }

                if (isConnected ? cons[1].IsConnected : !cons[1].IsConnected)
                {
                    // The second connector always points along the instance's negated BasisZ,
                    // independent of where the connector lies.
                    Vector v = new Vector
                    {
                        Direction = t.BasisZ.Negate(),
                        Origin = cons[1].Origin,
                        UpDirection = t.BasisY
                    };
                    vectors.Add(v);
                }
                var result = vectors.Count > 0 ? vectors : null;
                vectors = null;
                return result;
            }
            return null;
        }
    }
}
