/*
 * Handles a vertical X busbar. Order toggles Neutral. Rotate always requests XHorisontal through
 * SetNextElement and then writes the inverse of the Neutral value read beforehand; this class
 * performs no mirror or turn. ConnectorVectors finds connectors by their Description text "1" to
 * "4" and builds Vector records in two pairs, filtered by connection state.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    public class XVertical : UnitBusbar
    {
        #region constructor

        public XVertical(FamilyInstance fi) : base(fi) { }

        #endregion

        #region public and override method

        /// <summary>
        ///     Порядок пофазности
        /// </summary>
        public override void Order(IRepository repo)
        {
            var neutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            var valueParam = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            var value = neutral.AsInteger();
            // Exactly 1 becomes 0; every other value becomes 1.
            valueParam.Set(value == 1 ? 0 : 1);
        }


        /// <summary>
        ///     переворот шинопровода
        /// </summary>
        public override void Rotate(IRepository repo)
        {
            var neutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            // Captured before SetNextElement so the value written afterwards depends on the state
            // before that call.
            var valueNeutral = neutral.AsInteger();
            nextBusBarType = BusbarType.XHorisontal;

            SetNextElement(repo, amperage, nextBusBarType);

            // Inverts the saved value: a Neutral of 1 before Rotate leaves 0 afterwards, and 0
            // leaves 1.
            currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(valueNeutral == 1 ? 0 : 1);
        }


        public override IEnumerable<Vector> ConnectorVectors(bool isConnected)
        {
            var connectors = currentBusbar.GetConnectors();
            if (connectors != null && connectors.Count > 0)
            {
                var transform = currentBusbar.GetTotalTransform();

                var connectorVectors = new List<Vector>();
                // Connectors 1 and 2 are used only together; if either Description is missing,
                // neither gets a vector. With duplicate descriptions FirstOrDefault takes the
                // first match.
                if (connectors.FirstOrDefault(e => e.Description == "1") != null)
                {
                    if (connectors.FirstOrDefault(e => e.Description == "2") != null)
                    {
                        var connector1 = connectors.FirstOrDefault(e => e.Description == "1");
                        var connector2 = connectors.FirstOrDefault(e => e.Description == "2");

                        // The filter keeps only connected connectors when true and only free ones
                        // when false.
                        if (isConnected ? connector1.IsConnected : !connector1.IsConnected)
                        {
                            // Each of connectors 1 and 2 points away from its partner along the
                            // line joining them, with the instance Y axis as up. For example, 1 at
                            // (0,0,0) and 2 at (2,0,0) give directions (−1,0,0) and (1,0,0).
                            var vector = new Vector
                            {
                                Direction = (connector1.Origin - connector2.Origin).Normalize(),
                                Origin = connector1.Origin,
                                UpDirection = transform.BasisY
                            };

                            connectorVectors.Add(vector);
                        }
                        if (isConnected ? connector2.IsConnected : !connector2.IsConnected)
                        {
                            var vector = new Vector
                            {
                                Direction = (connector2.Origin - connector1.Origin).Normalize(),
                                Origin = connector2.Origin,
                                UpDirection = transform.BasisY
                            };

                            connectorVectors.Add(vector);
                        }
                    }
                }

                // Connectors 3 and 4 likewise need each other, but each points from the instance
                // origin out through the connector, with the instance X axis as up.
                if (connectors.FirstOrDefault(e => e.Description == "3") != null)
                {
                    if (connectors.FirstOrDefault(e => e.Description == "4") != null)
                    {
                        var connector3 = connectors.FirstOrDefault(e => e.Description == "3");
                        var connector4 = connectors.FirstOrDefault(e => e.Description == "4");

                        if (isConnected ? connector3.IsConnected : !connector3.IsConnected)
                        {
                            var vector = new Vector
                            {
                                Direction = (connector3.Origin - transform.Origin).Normalize(),
                                Origin = connector3.Origin,
                                UpDirection = transform.BasisX
                            };

                            connectorVectors.Add(vector);
                        }
                        if (isConnected ? connector4.IsConnected : !connector4.IsConnected)
                        {
                            var vector = new Vector
                            {
                                Direction = (connector4.Origin - transform.Origin).Normalize(),
                                Origin = connector4.Origin,
                                UpDirection = transform.BasisX
                            };

                            connectorVectors.Add(vector);
                        }
                    }
                }
                // Returns null rather than an empty list when no connector passed the filter or no
                // complete pair exists.
                return connectorVectors.Count > 0 ? connectorVectors : null;
            }
            return null;
        }
        #endregion
    }
}
