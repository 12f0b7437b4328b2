/*
 * Pairs each fitting kind with its counterpart: every subclass only passes a counterpart, a
 * vertical flag and a neutral-inversion flag to the base constructor. Rotate reads Neutral, asks
 * SetNextElement for the counterpart at the present amperage, then writes Neutral back, inverted
 * or not. ConnectorVectors sets the up direction on vertical kinds.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    /// <summary>
    /// A fitting that Rotate swaps for its counterpart kind, vertical for horizontal and back, as
    /// ZVertical and ZHorisontal do; Order flips the neutral side. A vertical kind takes BasisY as
    /// the up direction of its ends, like the other vertical fittings.
    /// </summary>
    public abstract class CounterpartUnitBusbar : UnitBusbar
    {
        /// <summary>
        /// Kind that Rotate hands to SetNextElement, unless a subclass overrides Counterpart.
        /// </summary>
        private readonly BusbarType counterpart;
        /// <summary>
        /// True only for the vertical kinds; it decides whether ConnectorVectors rewrites
        /// UpDirection.
        /// </summary>
        private readonly bool isVertical;
        /// <summary>
        /// True for every vertical kind here except FlangeTVertical, and false for all horizontal
        /// kinds.
        /// </summary>
        private readonly bool invertNeutral;

        protected CounterpartUnitBusbar(FamilyInstance fi, BusbarType counterpart, bool isVertical, bool invertNeutral) : base(fi)
        {
            this.counterpart = counterpart;
            this.isVertical = isVertical;
            this.invertNeutral = invertNeutral;
        }

        /// <summary>
        /// Virtual so that a subclass can choose the counterpart from the current type, as the
        /// Angle pair does for its Degree variants.
        /// </summary>
        protected virtual BusbarType Counterpart => counterpart;

        /// <summary>
        /// Maps 1 to 0 and any other value to 1, so 0 gives 1, 1 gives 0 and 2 gives 1.
        /// </summary>
        public override void Order(IRepository repo)
        {
            var n = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            n.Set(n.AsInteger() == 1 ? 0 : 1);
        }

        public override void Rotate(IRepository repo)
        {
            // Read before the type change; the vertical-to-horizontal swap stores the opposite
            // value, as ZVertical does.
            int neutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).AsInteger();

            // nextBusBarType is set before the call, so it matches the kind passed to
            // SetNextElement.
            nextBusBarType = Counterpart;
            SetNextElement(repo, amperage, nextBusBarType);

            // With invertNeutral true, a read 1 is written as 0 and any other value as 1; with it
            // false the read value goes back unchanged, e.g. 2 stays 2.
            currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid).Set(invertNeutral ? (neutral == 1 ? 0 : 1) : neutral);
        }

        public override IEnumerable<Vector> ConnectorVectors(bool isConnected)
        {
            var vectors = base.ConnectorVectors(isConnected);
            // Horizontal kinds and a null result get the base vectors untouched.
            if (isVertical && vectors != null)
            {
                // Each end of a vertical kind takes the BasisY of the instance's total transform
                // as up, replacing what the base set.
                foreach (var v in vectors) v.UpDirection = currentBusbar.GetTotalTransform().BasisY;
            }

            return vectors;
        }
    }

    public class AngleHorisontal : CounterpartUnitBusbar
    {
        public AngleHorisontal(FamilyInstance fi) : base(fi, BusbarType.AngleVertical, false, false) { }

        /// <summary>
        /// Only AngleHorisontalDegree maps to AngleVerticalDegree; any other current type falls
        /// back to AngleVertical.
        /// </summary>
        protected override BusbarType Counterpart => currentBusbarType == BusbarType.AngleHorisontalDegree
            ? BusbarType.AngleVerticalDegree : base.Counterpart;
    }

    public class AngleVertical : CounterpartUnitBusbar
    {
        public AngleVertical(FamilyInstance fi) : base(fi, BusbarType.AngleHorisontal, true, true) { }

        /// <summary>
        /// Only AngleVerticalDegree maps to AngleHorisontalDegree; any other current type falls
        /// back to AngleHorisontal.
        /// </summary>
        protected override BusbarType Counterpart => currentBusbarType == BusbarType.AngleVerticalDegree
            ? BusbarType.AngleHorisontalDegree : base.Counterpart;
    }

    public class FlangeAngleVertical : CounterpartUnitBusbar
    {
        public FlangeAngleVertical(FamilyInstance fi) : base(fi, BusbarType.FlangeAngleHorisontal, true, true) { }
    }

    public class FlangeAngleHorisontal : CounterpartUnitBusbar
    {
        public FlangeAngleHorisontal(FamilyInstance fi) : base(fi, BusbarType.FlangeAngleVertical, false, false) { }
    }

    /// <summary>
    /// Keeps the neutral side when swapped, as TVertical does.
    /// </summary>
    public class FlangeTVertical : CounterpartUnitBusbar
    {
        public FlangeTVertical(FamilyInstance fi) : base(fi, BusbarType.FlangeTHorisontal, true, false) { }
    }

    public class FlangeTHorisontalOuter : CounterpartUnitBusbar
    {
        public FlangeTHorisontalOuter(FamilyInstance fi) : base(fi, BusbarType.FlangeTVertical, false, false) { }
    }

    public class FlangeZVertical : CounterpartUnitBusbar
    {
        public FlangeZVertical(FamilyInstance fi) : base(fi, BusbarType.FlangeZHorisontal, true, true) { }
    }

    public class FlangeZHorisontal : CounterpartUnitBusbar
    {
        public FlangeZHorisontal(FamilyInstance fi) : base(fi, BusbarType.FlangeZVertical, false, false) { }
    }

    public class FlangeKombiLeftVertical : CounterpartUnitBusbar
    {
        public FlangeKombiLeftVertical(FamilyInstance fi) : base(fi, BusbarType.FlangeKombiLeftHorisontal, true, true) { }
    }

    public class FlangeKombiLeftHorisontal : CounterpartUnitBusbar
    {
        public FlangeKombiLeftHorisontal(FamilyInstance fi) : base(fi, BusbarType.FlangeKombiLeftVertical, false, false) { }
    }

    public class FlangeKombiRightVertical : CounterpartUnitBusbar
    {
        public FlangeKombiRightVertical(FamilyInstance fi) : base(fi, BusbarType.FlangeKombiRightHorisontal, true, true) { }
    }

    public class FlangeKombiRightHorisontal : CounterpartUnitBusbar
    {
        public FlangeKombiRightHorisontal(FamilyInstance fi) : base(fi, BusbarType.FlangeKombiRightVertical, false, false) { }
    }
}
