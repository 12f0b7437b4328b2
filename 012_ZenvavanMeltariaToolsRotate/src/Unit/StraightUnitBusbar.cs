/*
 * Overrides the quarter turn, the half turn and the rotation axis for busbars that Create wraps as
 * straight units. Instead of rotating about an axis, the turns run RotateFittingElement once or
 * twice. They then compare the busbar with the non-straight fitting returned by
 * GetNonStraightWithLineName and, if the check fails, flip the Neutral parameter once and check
 * again.
 */
namespace Zenvavan.Meltaria.Tools.Rotate.Unit
{
    using Autodesk.Revit.DB;
    using static Zenvavan.CachedDocs;
    using Zenvavan.Meltaria.Base.Repository;
    using Zenvavan.Meltaria.Tools.Cmd;
    using Zenvavan.Meltaria.Tools.Model;
    using Zenvavan.Meltaria.Tools.Rotate.Cmd;
    using Zenvavan.Operation;

    using System;
    using Zenvavan.Operation.Utility;
    using Zenvavan.Service;

    public class StraightUnitBusbar : UnitBusbar
    {
        #region types

        #endregion

        #region fields

        /// <summary>
        /// Direction of the axis that GetAxis builds from a connected connector when that connector
        /// does not line up with basis X.
        /// </summary>
        protected internal XYZ vector;

        #endregion

        #region constructors

        public StraightUnitBusbar(FamilyInstance fi)
            : base(fi)
        {
        }

        #endregion

        #region properties

        #endregion

        #region Overrides of UnitBusbar

        public override void Rotate90(Documents docs, IOperator pool, IRepository repo)
        {
            pool.RunOperation(new RotateFittingElement(docs, repo, this.currentBusbar));

            _ = pool.RunOperation(new GetNonStraightWithLineName(docs, this.currentBusbar), out FamilyInstance preview);

            if (preview != null)
            {
                // Neutral is read before the check so the toggle below can set the opposite value:
                // 1 becomes 0, and 0 or any other value becomes 1.
                Parameter neutral = this.currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
                _ = pool.RunOperation(new CheckNORMAL(docs, this.currentBusbar, preview), out bool result);
                if (!result)
                {
                    this.currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(neutral.AsInteger() == 1 ? 0 : 1);
                    // This second check's result is not acted on; no further toggle follows.
                    pool.RunOperation(new CheckNORMAL(docs, this.currentBusbar, preview), out result);
                }
            }

            // Regenerate runs whether or not a reference fitting was found.
            docs.Doc.Regenerate();
        }

        public override void Rotate180(Documents docs, IOperator pool, IRepository repo)
        {
            // Two RotateFittingElement runs make the half turn; the Neutral check follows only
            // once, after both.
            pool.RunOperation(new RotateFittingElement(docs, repo, this.currentBusbar))
                .RunOperation(new RotateFittingElement(docs, repo, this.currentBusbar));

            _ = pool.RunOperation(new GetNonStraightWithLineName(docs, this.currentBusbar), out FamilyInstance preview);

            if (preview != null)
            {
                Parameter neutral = this.currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
                _ = pool.RunOperation(new CheckNORMAL(docs, this.currentBusbar, preview), out bool result);
                if (!result)
                {
                    this.currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(neutral.AsInteger() == 1 ? 0 : 1);
                    pool.RunOperation(new CheckNORMAL(docs, this.currentBusbar, preview), out result);
                }
            }

            docs.Doc.Regenerate();
        }

        #endregion

        #region Overrides of UnitBusbar

        /// <summary>
        /// Uses the first connected connector. If basis X points the same way as the unit vector
        /// from that connector to the origin, within 1e-09, the axis runs from the origin along
        /// basis X. Otherwise it starts at the connector and runs along vector. With no connected
        /// connector, it falls back to basis X at the origin.
        /// </summary>
        protected internal override Line GetAxis()
        {
            Connector connector = null;
            foreach (var next in cns)
            {
                if (next.IsConnected)
                {
                    connector = next;
                    break;
                }
            }

            if (connector != null)
            {
                if (t.BasisX.IsAlmostEqualTo((t.Origin - connector.Origin).Normalize(), 1e-09))
                {
                    return Line.CreateBound(t.Origin, t.Origin + t.BasisX);
                }

                return Line.CreateBound(connector.Origin, connector.Origin + this.vector);
            }

            return Line.CreateBound(t.Origin, t.Origin + t.BasisX);
        }

        #endregion
    }
}
