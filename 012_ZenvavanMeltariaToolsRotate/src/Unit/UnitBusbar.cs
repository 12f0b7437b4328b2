/*
 * Wraps one busbar fitting and turns it in quarter steps. Create reads the fitting's busbar type
 * and amperage to pick the wrapper class. Rotate90 and Rotate180 go through Rotate, which takes
 * its axis from GetAxis and turns the busbar and the elements on its utility connectors about it.
 * Rotate then checks the busbar against a nearby non-straight fitting, re-rotates on failure, and
 * runs RotateCable on the trays joined to it. The transform and connector list used for the axis
 * are read once, in the constructor.
 */
namespace Zenvavan.Meltaria.Tools.Rotate.Unit
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;

    using static Zenvavan.CachedDocs;
    using Zenvavan.Meltaria.Base.Repository;
    using Zenvavan.Meltaria.Tools.Cmd;
    using Zenvavan.Meltaria.Tools.Model;
    using Zenvavan.Meltaria.Tools.Rotate.Cmd;
    using Zenvavan.Meltaria.Tools.RotateUnit;
    using Zenvavan.Operation;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Zenvavan.Operation.Utility;
    using Zenvavan.Service;

    public class UnitBusbar : BaseUnitBusbar
    {
        #region types

        #endregion

        #region fields

        /// <summary>
        /// Total transform of the fitting as read at construction; GetAxis builds its axis from
        /// this origin and basis X, and nothing here reads it again after a rotation.
        /// </summary>
        protected internal Transform t;
        /// <summary>
        /// Connectors of the fitting as obtained at construction; GetAxis uses them, and so does
        /// the tray update after each turn.
        /// </summary>
        protected internal IEnumerable<Connector> cns;

        #endregion

        #region constructors

        public UnitBusbar(FamilyInstance fi)
            : base(fi)
        {
            this.currentBusbar = fi;
            this.t = fi.GetTotalTransform();
            this.cns = Service.Util.GetConnectors(this.currentBusbar);
            this.doc = fi.Document;
        }

        #endregion

        #region methods

        public static UnitBusbar Create(FamilyInstance fi)
        {
            // The amperage parameter is a double cast to the enum, which drops any fraction, so
            // 2.7 maps to the member with value 2.
            BusbarType type = (BusbarType)fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger();
            AmperageType amperage = (AmperageType)fi.get_Parameter(M_ParameterSet.Amperage.Guid).AsDouble();
            switch (type)
            {
                case BusbarType.KombiRight:
                    return new KombiLeft(fi) { currentBusbarType = type, amperage = amperage };
                case BusbarType.KombiLeft:
                    return new KombiRight(fi) { currentBusbarType = type, amperage = amperage };
                case BusbarType.FlangeKombiLeftVertical:
                    return new FlangeKombiLeftVertical(fi) { currentBusbarType = type, amperage = amperage };
                case BusbarType.FlangeKombiLeftHorisontal:
                    return new FlangeKombiLeftHorisontal(fi) { currentBusbarType = type, amperage = amperage };
                case BusbarType.FlangeKombiRightVertical:
                    return new FlangeKombiRightVertical(fi) { currentBusbarType = type, amperage = amperage };
                case BusbarType.FlangeKombiRightHorisontal:
                    return new FlangeKombiRightHorisontal(fi) { currentBusbarType = type, amperage = amperage };
                default:
                    // Unlisted types below 200 whose remainder modulo 160 exceeds 9 get the
                    // straight wrapper. For example, 175 leaves 15 and is straight, while 165
                    // leaves 5 and 250 is not below 200, so both get the plain UnitBusbar.
                    if ((int)type < 200 && (int)type % 160 > 9)
                    {
                        return new StraightUnitBusbar(fi) { currentBusbarType = type, amperage = amperage };
                    }
                    return new UnitBusbar(fi) { currentBusbarType = type, amperage = amperage };
            }
        }

        #endregion

        #region Overrides of Object

        #endregion

        #region Overrides of BaseElement

        public virtual void Rotate90(Documents docs, IOperator pool, IRepository repo)
        {
            this.Rotate(docs, pool, repo, Math.PI / 2);
        }

        public virtual void Rotate180(Documents docs, IOperator pool, IRepository repo)
        {
            // Two separate quarter turns, each getting its axis anew and running its own check and
            // tray update.
            this.Rotate(docs, pool, repo, Math.PI / 2);
            this.Rotate(docs, pool, repo, Math.PI / 2);
        }

        private void Rotate(Documents docs, IOperator pool, IRepository repo, double angle)
        {
            // The axis is taken before the busbar moves and is reused for the attached elements,
            // so they turn about the same line.
            Line axis = this.GetAxis();

            ElementTransformUtils.RotateElement(docs.Doc, this.currentBusbar.Id, axis, angle);

            // Elements on utility connectors turn with the busbar; the network walk in the rotate
            // commands skips these connectors.
            IEnumerable<Connector> conectors = Util.GetConnectors(this.currentBusbar)
                .Where(e => e.Utility);

            if (conectors != null && conectors.Count() > 0)
            {
                foreach (Connector en in conectors)
                {
                    Element elc = Util.GetReferenceOfConnector(en);
                    if (elc != null)
                    {
                        ElementTransformUtils.RotateElement(docs.Doc, elc.Id, axis, angle);
                    }
                }
            }

            //проверка NORMAL
            _ = pool.RunOperation(new GetNonStraightWithLineName(docs, this.currentBusbar), out FamilyInstance preview);

            if (preview != null)
            {
                _ = pool.RunOperation(new CheckNORMAL(docs, preview, this.currentBusbar), out bool result);
                if (!result)
                {
                    // Up to 20 further RotateFittingElement passes, each followed by Regenerate so
                    // the next check sees the new position; they stop at the first true result.
                    for (int i = 0; i < 20; i++)
                    {
                        if (result)
                        {
                            break;
                        }
                        pool.RunOperation(new RotateFittingElement(docs, repo, this.currentBusbar));
                        docs.Doc.Regenerate();
                        pool.RunOperation(new CheckNORMAL(docs, preview, this.currentBusbar), out result);
                    }
                }
                // The tray update runs only when a reference fitting was found. Height and width
                // come from the busbar's own parameters, and each tray on the connectors gathered
                // at construction gets RotateCable with them.
                pool.RunOperation(poo =>
                    {
                        List<CableTray> cableTrays = new List<CableTray>();

                        double height = this.currentBusbar.get_Parameter(M_ParameterSet.Height.Guid).AsDouble();

                        double width = this.currentBusbar.get_Parameter(M_ParameterSet.Width.Guid).AsDouble();

                        foreach (Connector connector in this.cns)
                        {
                            if (Util.GetReferenceOfConnector(connector) is CableTray tray)
                            {
                                poo.RunOperation(new RotateCable(docs.Doc, tray, height, width));
                            }
                        }
                    });
            }
        }

        #endregion

        protected internal virtual Line GetAxis()
        {
            // Types below 200 turn about basis X through the origin. For other types, the axis
            // runs from the origin to a connected connector, preferring one whose MEP connector
            // info has a linked connector.
            if ((int)this.currentBusbarType < 200)
            {
                return Line.CreateBound(this.t.Origin, this.t.Origin + this.t.BasisX);
            }

            Connector connector = null;

            // The linked search runs only if some connector has a linked connector at all; the
            // first connected one with a link wins.
            if (this.cns.Any(c => c.GetMEPConnectorInfo().LinkedConnector != null))
            {
                foreach (Connector next in this.cns)
                {
                    if (next.IsConnected && next.GetMEPConnectorInfo().LinkedConnector != null)
                    {
                        connector = next;
                        break;
                    }
                }
            }
            // Also when no connected connector is linked.
            if (connector == null)
            {
                foreach (Connector next in this.cns)
                {
                    if (next.IsConnected)
                    {
                        connector = next;
                        break;
                    }
                }
            }

            if (connector != null)
            {
                return Line.CreateBound(this.t.Origin, connector.Origin);
            }

            // With no connected connector, the axis is basis X through the origin, the same as for
            // types below 200.
            return Line.CreateBound(this.t.Origin, this.t.Origin + this.t.BasisX);
        }
    }
}
