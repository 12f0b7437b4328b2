/*
 * Decides whether two busbar family instances, current and next, line up in direction, and reports
 * true or false through Set. Each instance's busbar type code, read from its symbol, picks one or
 * two candidate direction vectors in GetVecotrs, signed by the instance's Neutral flag.
 * FixCurrentVector and FixNextVector may then replace those candidates by looking at which
 * connectors of the two instances meet. The fields carry state between these steps: GetVecotrs
 * must run first because it stores the neutral signs n0 and n1 and some transforms that the fix
 * methods read, and each connector list is fetched once and then cached. Check returns true as
 * soon as one candidate of current and one of next agree within 0.001.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Only the constructor arguments are set up front; the other fields are filled during Check
    /// and keep their values if Set is called again on the same object.
    /// </summary>
    public class CheckNORMAL : IOperation<bool>
    {
        private readonly Document doc;
        private readonly FamilyInstance current;
        private readonly FamilyInstance next;
        /// <summary>
        /// t0 and t1 hold the total transforms of current and next. They are filled by GetVecotrs
        /// for type codes below 200 and for the vertical kinds, by the Kombi and transposition fix
        /// cases, or for t0 by the fallback in Check.
        /// </summary>
        private Transform t0, t1;
        /// <summary>
        /// Neutral signs of current and next: -1 when the Neutral parameter equals 1, otherwise 1.
        /// GetVecotrs writes them through ref, and every fix case multiplies its result by them.
        /// </summary>
        private int n0, n1;
        /// <summary>
        /// Connector lists of current and next, fetched at first need through ?? so that both fix
        /// methods share one read per instance.
        /// </summary>
        private IEnumerable<Connector> cns0, cns1;

        public CheckNORMAL(CachedDocs.Documents docs, FamilyInstance current, FamilyInstance nextElement)
        {
            // A null docs argument leaves doc null rather than throwing.
            doc     = docs?.Doc;
            this.current = current;
            next    = nextElement;
        }

        public CheckNORMAL(Document doc, FamilyInstance current, FamilyInstance nextElement)
        {
            this.doc     = doc;
            this.current = current;
            next    = nextElement;
        }

        /// <summary>
        /// Set always reports Status.Run(); the outcome of the check travels only in param.
        /// </summary>
        public Status Set(out bool param)
        {
            var result = Check(current, next);
            param = result;
            return Status.Run();
        }
        /// <summary>
        /// Gets base candidates for both instances, lets connector-based fixes override them, and
        /// then searches all candidate pairs for a match.
        /// </summary>
        private bool Check(FamilyInstance current, FamilyInstance next)
        {
            // The busbar type is read from the family symbol, not from the instance, and its
            // integer value is cast straight to the enum, so the symbol is expected to carry this
            // parameter.
            var bt0 = (BusbarType)current.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger();
            var bt1 = (BusbarType)next.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger();
            var vt0 = GetVecotrs(current, bt0, ref t0, ref n0);
            var vt1 = GetVecotrs(next, bt1, ref t1,ref n1);
            // The fix calls must come after both GetVecotrs calls: they read n0 and n1, which
            // GetVecotrs sets, and otherwise every sign would still be zero.
            var zd0 = FixCurrentVector(current, next, bt0, bt1);
            // A null result means this type has no connector-based rule, or no rule found a match,
            // so the base candidates from GetVecotrs stay in use.
            if (zd0 != null) vt0 = zd0;
            zd0 = FixNextVector(current, next, bt0, bt1);
            if (zd0 != null) vt1 = zd0;

            // Horizontal kinds do not set t0 in GetVecotrs, so the transform is fetched here when
            // no earlier step filled it.
            t0 = t0 ?? current.GetTotalTransform();
            foreach (var v0 in vt0)
            {
                foreach (var v1 in vt1)
                {
                    // Both candidates are mapped through t0, current's transform, and the first
                    // pair within 0.001 returns true. If neither GetVecotrs nor a fix yields
                    // vectors for a type, the array is still null and the foreach throws instead
                    // of returning false.
                    if (t0.OfVector(v0).IsAlmostEqualTo(t0.OfVector(v1), 1.0/1000.0))
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the base candidate vectors for one instance from its busbar type and also returns
        /// the instance's neutral sign through n. Only some branches write t; the others leave it
        /// as it was.
        /// </summary>
        private XYZ[] GetVecotrs(FamilyInstance fi, BusbarType bt0, ref Transform t, ref int n)
        {
            // The local n1 hides the field n1 here; the value reaches the field only through ref
            // n. Because of ?., a missing Neutral parameter counts as not set and gives 1.
            int n1 = fi.get_Parameter(M_ParameterSet.Neutral.Guid)?.AsInteger() == 1 ? -1 : 1;
            n = n1;
            XYZ FacingOrientation = fi.FacingOrientation;
            XYZ HandOrientation = fi.HandOrientation;
            var bt = (int) bt0; 
            // Every type code below 200 uses the instance's local Y axis, and the named cases
            // below are never reached for those codes.
            if (bt < 200)
            {
                t = fi.GetTotalTransform();
                return new[] { t.BasisY * n1 };
            }            switch (bt0)
            {
                // Vertical kinds use the local Z axis. Storing t here lets Check reuse the
                // transform instead of fetching it again.
                case BusbarType.AngleVertical:
                case BusbarType.TVertical:
                case BusbarType.XVertical:
                case BusbarType.ZVertical:
                case BusbarType.FlangeTVertical:
                case BusbarType.FlangeZVertical:
                    t = fi.GetTotalTransform();
                    return new[] { t.BasisZ * n1 };
                case BusbarType.AngleVerticalDegree:
                    t = fi.GetTotalTransform();
                    return new[] { t.BasisZ * n1};
                case BusbarType.FlangeAngleVertical:
                    t = fi.GetTotalTransform();
                    return new[] {t.BasisZ * n1};
                // Horizontal kinds take the orientation vectors directly from the instance without
                // a transform, so t stays unchanged.
                case BusbarType.ZHorisontal:
                case BusbarType.FlangeZHorisontal:
                    return new[] { FacingOrientation * n1 };
                // Two candidates are returned, and a match on either one is enough in Check.
                case BusbarType.AngleHorisontal:
                case BusbarType.KombiRight:
                case BusbarType.KombiLeft:
                case BusbarType.FlangeAngleHorisontal:
                    return new[] { -FacingOrientation * n1, HandOrientation * n1 };
                case BusbarType.AngleHorisontalDegree:
                    return new[] { -FacingOrientation * n1, HandOrientation * n1 };
                case BusbarType.THorisontal:
                case BusbarType.XHorisontal:
                case BusbarType.FlangeTHorisontal:
                    // The second candidate here is the negated HandOrientation with no neutral
                    // sign applied, so it does not flip when Neutral is set.
                    return new[] { -FacingOrientation * n1, -HandOrientation };
                case BusbarType.FlangeKombiLeftVertical:
                case BusbarType.FlangeKombiRightVertical:
                    return new[] { -FacingOrientation * n1 };
                case BusbarType.FlangeKombiRightHorisontal:
                    t = fi.GetTotalTransform();
                    return new[] { t.BasisZ * n1 };
                case BusbarType.FlangeKombiLeftHorisontal:
                    t = fi.GetTotalTransform();
                    return new[] { t.BasisZ * n1 };
                // Switchboard kinds start from -HandOrientation with no neutral sign; the fix
                // methods usually replace this value when connectors meet.
                case BusbarType.SwitchboardACB_Up:
                case BusbarType.SwitchboardSwitchDisconnector_Up:
                case BusbarType.SwitchboardCableSwitch_Up:
                case BusbarType.SwitchboardACB_Down:
                case BusbarType.SwitchboardSwitchDisconnector_Down:
                case BusbarType.SwitchboardCableSwitch_Down:
                    t = fi.GetTotalTransform();
                    return new[] { -HandOrientation};
                // Unlisted types get no base vectors. The result is null, and Check then depends
                // on a fix method to supply vectors.
                default:
                    return null;
            }
        }
        /// <summary>
        /// Replaces next's candidates based on how next meets current, using the field n1 as next's
        /// neutral sign. A null result keeps the base vectors.
        /// </summary>
        private XYZ[] FixNextVector(FamilyInstance current, FamilyInstance next, BusbarType bt0, BusbarType bt1)
        {
            switch (bt1)
            {
                case BusbarType.THorisontal:
                case BusbarType.XHorisontal:
                    cns0 = cns0 ?? current.GetConnectors();
                    cns1 = cns1 ?? next.GetConnectors();
                    var nz = next.HandOrientation;
                    foreach (var c1 in cns1)
                    {
                        // Only connectors whose Description is "1" or "2" can make the pair count
                        // as joined through the facing side.
                        if (c1.Description == "1" || c1.Description == "2")
                        {
                            // A connector counts as joined when a connector of current sits at the
                            // same origin within 1e-9, or when both GetReferenceOfConnector
                            // results carry the same Id.
                            if (cns0.FirstOrDefault(e => e.Origin.IsAlmostEqualTo(c1.Origin, 1.0 / 1000000000.0)) != null)
                                return new[] {-next.FacingOrientation * n1};
                            var re = c1.GetReferenceOfConnector();
                            if (re != null)
                            {
                                if (cns0.FirstOrDefault(e => e.GetReferenceOfConnector()?.Id == re.Id) != null)
                                    return new[] { -next.FacingOrientation * n1 };
                            }
                        }
                    }
                    // No described connector is joined, so the hand side is used instead of the
                    // facing side.
                    return new[] {-next.HandOrientation*n1};
                case BusbarType.AngleHorisontal:
                    cns0 = cns0 ?? current.GetConnectors();
                    cns1 = cns1 ?? next.GetConnectors();
                    var nhd = next.HandOrientation;
                    foreach (var c1 in cns1)
                    {
                        // The first joined connector of next decides the result: connector Id 1
                        // selects -FacingOrientation, and any other Id selects HandOrientation.
                        if (cns0.FirstOrDefault(e => e.Origin.IsAlmostEqualTo(c1.Origin, 1.0 / 1000000000.0)) != null)
                        {
                            if (c1.Id == 1)
                                return new[] {-next.FacingOrientation * n1};
                            return new[] {next.HandOrientation * n1};
                        }

                        var re = c1.GetReferenceOfConnector();
                        if (re != null && cns0.FirstOrDefault(e => e.GetReferenceOfConnector()?.Id == re.Id) != null)
                        {
                            if (c1.Id == 1)
                                return new[] { -next.FacingOrientation * n1 };
                            return new[] { next.HandOrientation * n1 };
                        }
                    }

                    return new[] {next.HandOrientation * n1};
                case BusbarType.AngleHorisontalDegree:
                {
                    cns0 = cns0 ?? current.GetConnectors();
                    cns1 = cns1 ?? next.GetConnectors();
                    // AngleRotate is read as a raw double and passed to RotateVector, where the
                    // rotation API treats it as radians.
                    var ad = next.get_Parameter(M_ParameterSet.AngleRotate.Guid).AsDouble();
                    foreach (var c1 in cns1)
                    {
                        // The origin test here uses 1e-3, which is much looser than the 1e-9 used
                        // by the other connector matches.
                        if (cns0.FirstOrDefault(e => e.Origin.IsAlmostEqualTo(c1.Origin, 1.0 / 1000.0)) != null)
                        {
                            if (c1.Id == 1)
                                return new[] {-next.FacingOrientation * n1};
                            // RotateVector turns the facing direction toward the hand direction by
                            // ad. With ad 0 it gives FacingOrientation, and with ad π/2 it gives
                            // HandOrientation.
                            return new[] {RotateVector(next.FacingOrientation, next.HandOrientation, ad)*n1};
                        }

                        var re = c1.GetReferenceOfConnector();
                        if (re != null && cns0.FirstOrDefault(e => e.GetReferenceOfConnector()?.Id == re.Id) != null)
                        {
                            if (c1.Id == 1)
                                return new[] { -next.FacingOrientation * n1 };
                            return new[] { RotateVector(next.FacingOrientation, next.HandOrientation, ad)*n1 };
                        }
                    }
                    // No joined connector was found, so the rotated direction is used as the
                    // default.
                    return new[] {RotateVector(next.FacingOrientation, next.HandOrientation, ad) * n1};
                }
                case BusbarType.KombiLeft:
                case BusbarType.KombiRight:
                    cns0 = cns0 ?? current.GetConnectors();
                    // Caches next's transform so that its origin can serve as the reference point
                    // below.
                    t1 = t1 ?? next.GetTotalTransform();
                    var k0 = next.HandOrientation;
                    foreach (var connector in cns0)
                    {
                        // Tests whether next's hand direction points from a connector of current
                        // toward next's origin. Example: connector at (0,0,0) and origin at
                        // (2,0,0) give (1,0,0), which matches a HandOrientation of (1,0,0) and
                        // selects -FacingOrientation.
                        if (k0.IsAlmostEqualTo((t1.Origin - connector.Origin).Normalize(), 1.0 / 1000000000.0))
                            return new[]{-next.FacingOrientation * n1 };
                    }
                    return new[] { next.HandOrientation * n1 };
                case BusbarType.StraightNeutralTransposition:
                case BusbarType.StraightPhaseTransposition:
                    cns0 = cns0 ?? current.GetConnectors();
                    t1 = t1 ?? next.GetTotalTransform();
                    var k1 = next.HandOrientation;
                    foreach (var connector in cns0)
                    {
                        // The direction is reversed compared with the Kombi case, from next's
                        // origin toward current's connector. A match gives -FacingOrientation and
                        // no match gives +FacingOrientation.
                        if (k1.IsAlmostEqualTo((connector.Origin - t1.Origin).Normalize(), 1.0 / 1000000000.0))
                            return new[]{-next.FacingOrientation * n1 };
                    }
                    return new[] { next.FacingOrientation * n1 };
                case BusbarType.SwitchboardACB_Up:
                case BusbarType.SwitchboardSwitchDisconnector_Up:
                    cns0 = cns0 ?? current.GetConnectors();
                    cns1 = cns1 ?? next.GetConnectors();
                    // Finds the first pair of coincident connectors, one from each instance. Only
                    // that pair decides the result.
                    foreach (var con0 in cns0)
                    {
                        foreach (var con in cns1)
                        {
                            if (con0.Origin.IsAlmostEqualTo(con.Origin, 1.0 / 1000000000.0))
                            {
                                // con belongs to next, so this branch depends on which of next's
                                // connectors touches current.
                                if (con.Id == 1)
                                {
                                    // rs is -1 when RotateSwitchboard equals 1 and 1 otherwise.
                                    // The switch covers both values, so finding a coincident pair
                                    // always returns a result.
                                    int rs = next.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger() == 1 ? -1 : 1;
                                    switch (rs) {
                                        case 1:
                                            var ns1 = next.HandOrientation;
                                            return new[]{-ns1 * n1};
                                        case -1:
                                            var ns2 = next.FacingOrientation;
                                            return new[]{ns2 * n1};
                                    }
                                }
                                else
                                {
                                    // RePhase equal to 1 sets rp to -1, which reverses the chosen
                                    // direction on the connectors other than Id 1.
                                    int rp = next.get_Parameter(M_ParameterSet.RePhase.Guid).AsInteger() == 1 ? -1 : 1;
                                    int rs = next.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger() == 1 ? -1 : 1;
                                    switch (rs) {
                                        case 1:
                                            var ns1 = next.HandOrientation;
                                            return new[]{ns1 * n1 * rp};
                                        case -1:
                                            var ns2 = next.FacingOrientation;
                                            return new[]{ns2 * n1 * rp};
                                    }
                                }
                            }
                        }
                    }
                    // No connectors coincide, so null keeps the -HandOrientation from GetVecotrs.
                    return null;
                case BusbarType.SwitchboardACB_Down:
                case BusbarType.SwitchboardSwitchDisconnector_Down:
                    cns0 = cns0 ?? current.GetConnectors();
                    cns1 = cns1 ?? next.GetConnectors();
                    foreach (var con0 in cns0)
                    {
                        foreach (var con in cns1)
                        {
                            if (con0.Origin.IsAlmostEqualTo(con.Origin, 1.0 / 1000000000.0))
                            {
                                // This is the same as the Up case except that connector Id 1 with
                                // a rotated switchboard gives -FacingOrientation instead of
                                // +FacingOrientation.
                                if (con.Id == 1) 
                                {
                                    int rs = next.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger() == 1 ? -1 : 1;
                                    switch (rs) {
                                        case 1:
                                            var ns1 = next.HandOrientation;
                                            return new[]{-ns1 * n1};
                                        case -1:
                                            var ns2 = next.FacingOrientation;
                                            return new[]{-ns2 * n1};
                                    }
                                }
                                else
                                {
                                    int rp = next.get_Parameter(M_ParameterSet.RePhase.Guid).AsInteger() == 1 ? -1 : 1;
                                    int rs = next.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger() == 1 ? -1 : 1;
                                    switch (rs) {
                                        case 1:
                                            var ns1 = next.HandOrientation;
                                            return new[]{ns1 * n1 * rp};
                                        case -1:
                                            var ns2 = next.FacingOrientation;
                                            return new[]{ns2 * n1 * rp};
                                    }
                                }
                            }
                        }
                    }
                    return null;
                case BusbarType.SwitchboardCableSwitch_Up:
                    // The table takes the raw rotate flag, 0 or 1, and the neutral sign: 1 while the
                    // neutral is not swapped, -1 once it is.
                    int rs1 = next.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger();
                    // The four branches reduce to n1 times (-HandOrientation when rs1 is 0,
                    // FacingOrientation when rs1 is 1). Any other flag value falls through to
                    // null.
                    if (n1==1&&rs1==0) {
                        var ns1 = next.HandOrientation;
                        return new[]{-ns1};
                    }
                    if (n1==1&&rs1==1) {
                        var ns1 = next.FacingOrientation;
                        return new[]{ns1};
                    }
                    if (n1==-1&&rs1==0) {
                        var ns1 = next.HandOrientation;
                        return new[]{ns1};
                    }
                    if (n1==-1&&rs1==1) {
                        var ns1 = next.FacingOrientation;
                        return new[]{-ns1};
                    }
                    return null;
                case BusbarType.SwitchboardCableSwitch_Down:
                    // The table below reduces to -n1 times (HandOrientation when rs0 is 0,
                    // FacingOrientation when rs0 is 1). For example, n1 = -1 and rs0 = 1 give
                    // +FacingOrientation.
                    int rs0 = next.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger();

                    var nsh = next.HandOrientation;
                    var nsf = next.FacingOrientation;
                    if (n1==1&&rs0==0)
                        return new[]{-nsh};
                    if (n1==1&&rs0==1)
                        return new[]{-nsf};
                    if (n1==-1&&rs0==0)
                        return new[]{nsh};
                    if (n1==-1&&rs0==1)
                        return new[]{nsf};
                    return null;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Mirrors FixNextVector for the current instance: it searches current's connectors against
        /// next's and signs results with n0. Null keeps current's base vectors.
        /// </summary>
        private XYZ[] FixCurrentVector(FamilyInstance current, FamilyInstance next, BusbarType bt0, BusbarType bt1)
        {
            switch (bt0)
            {
                case BusbarType.THorisontal:
                case BusbarType.XHorisontal:
                    cns0 = cns0 ?? current.GetConnectors();
                    cns1 = cns1 ?? next.GetConnectors();
                    foreach (var c0 in cns0)
                    {
                        // Only connectors of current whose Description is "1" or "2" are tested,
                        // by shared origin within 1e-9 or by a shared reference Id.
                        if (c0.Description == "1" || c0.Description == "2")
                        {
                            if (cns1.FirstOrDefault(e => e.Origin.IsAlmostEqualTo(c0.Origin, 1.0 / 1000000000.0)) != null)
                                return new[] { -current.FacingOrientation * n0 };
                            var re = c0.GetReferenceOfConnector();
                            if (re != null)
                            {
                                if (cns1.FirstOrDefault(e => e.GetReferenceOfConnector()?.Id == re.Id) != null)
                                    return new[] { -current.FacingOrientation * n0 };
                            }
                        }
                    }
                    return new[] { -current.HandOrientation * n0 };
                case BusbarType.AngleHorisontal:
                    cns0 = cns0 ?? current.GetConnectors();
                    cns1 = cns1 ?? next.GetConnectors();
                    var a1 = next.HandOrientation;
                    foreach (var c0 in cns0)
                    {
                        if (cns1.FirstOrDefault(e => e.Origin.IsAlmostEqualTo(c0.Origin, 1.0 / 1000000000.0)) != null)
                        {
                            // c0 belongs to current. Its Id 1 selects -FacingOrientation, and any
                            // other joined connector selects HandOrientation.
                            if (c0.Id == 1)
                                return new[] {-current.FacingOrientation*n0};
                            return new[] {current.HandOrientation * n0};
                        }

                        var re = c0.GetReferenceOfConnector();
                        if (re != null && cns1.FirstOrDefault(e => e.GetReferenceOfConnector()?.Id == re.Id) != null)
                        {
                            if (c0.Id == 1)
                                return new[] { -current.FacingOrientation * n0 };
                            return new[] { current.HandOrientation * n0 };
                        }
                    }

                    return new[] { current.HandOrientation * n0 };
                case BusbarType.AngleHorisontalDegree:
                {
                    cns0 = cns0 ?? current.GetConnectors();
                    cns1 = cns1 ?? next.GetConnectors();
                    // Current's own AngleRotate value sets how far RotateVector turns current's
                    // facing direction toward its hand direction.
                    var ad = current.get_Parameter(M_ParameterSet.AngleRotate.Guid).AsDouble();
                    foreach (var c0 in cns0)
                    {
                        // This uses the same loose 1e-3 origin tolerance as the angled case in
                        // FixNextVector.
                        if (cns1.FirstOrDefault(e => e.Origin.IsAlmostEqualTo(c0.Origin, 1.0 / 1000.0)) != null)
                        {
                            if (c0.Id == 1)
                                    return new[] {-current.FacingOrientation * n0};
                            return new[] {RotateVector(current.FacingOrientation, current.HandOrientation, ad) * n0};
                        }

                        var re = c0.GetReferenceOfConnector();
                        if (re != null && cns1.FirstOrDefault(e => e.GetReferenceOfConnector()?.Id == re.Id) != null)
                        {
                            if (c0.Id == 1)
                                    return new[] {-current.FacingOrientation * n0};
                            return new[] {RotateVector(current.FacingOrientation, current.HandOrientation, ad) * n0};
                        }
                    }

                    return new[] {RotateVector(current.FacingOrientation, current.HandOrientation, ad) * n0};
                }
                case BusbarType.KombiLeft:
                case BusbarType.KombiRight:
                    cns1 = cns1 ?? next.GetConnectors();
                    // Writing t0 here also sets the transform that Check uses for mapping, so the
                    // fallback there is skipped.
                    t0 = t0 ?? current.GetTotalTransform();
                    var k0 = current.HandOrientation;
                    foreach (var connector in cns1)
                    {
                        // Tests whether current's hand direction points from a connector of next
                        // toward current's origin. A match gives -FacingOrientation, and no match
                        // gives HandOrientation.
                        if (k0.IsAlmostEqualTo((t0.Origin - connector.Origin).Normalize(), 1.0 / 1000000000.0))
                            return new[]{-current.FacingOrientation * n0 };
                    }
                    return new[] { current.HandOrientation * n0 };
                case BusbarType.StraightNeutralTransposition:
                case BusbarType.StraightPhaseTransposition:
                    cns1 = cns1 ?? next.GetConnectors();
                    t0 = t0 ?? current.GetTotalTransform();
                    var k1 = current.HandOrientation;
                    foreach (var connector in cns1)
                    {
                        // This uses the same direction test as the Kombi case, but here a match
                        // gives +FacingOrientation and no match gives -FacingOrientation.
                        if (k1.IsAlmostEqualTo((t0.Origin - connector.Origin).Normalize(), 1.0 / 1000000000.0))
                            return new[]{current.FacingOrientation * n0 };
                    }
                    return new[] { -current.FacingOrientation * n0 };
                case BusbarType.SwitchboardACB_Up:
                case BusbarType.SwitchboardSwitchDisconnector_Up:
                    cns0 = cns0 ?? current.GetConnectors();
                    cns1 = cns1 ?? next.GetConnectors();
                    foreach (var con in cns0)
                    {
                        foreach (var con0 in cns1)
                        {
                            if (con.Origin.IsAlmostEqualTo(con0.Origin, 1.0 / 1000000000.0))
                            {
                                // Here con is current's connector, because the loop names are
                                // swapped compared with FixNextVector.
                                if (con.Id == 1)
                                {
                                    int rs = current.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger() == 1 ? -1 : 1;
                                    switch (rs) {
                                        case 1:
                                            var ns1 = current.HandOrientation;
                                            return new[]{-ns1 * n0};
                                        case -1:
                                            var ns2 = current.FacingOrientation;
                                            return new[]{ns2 * n0};
                                    }
                                }
                                else
                                {
                                    // This matches the next-side rule: RePhase flips the sign on
                                    // connectors other than Id 1.
                                    int rp = current.get_Parameter(M_ParameterSet.RePhase.Guid).AsInteger() == 1 ? -1 : 1;
                                    int rs = current.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger() == 1 ? -1 : 1;
                                    switch (rs) {
                                        case 1:
                                            var ns1 = current.HandOrientation;
                                            return new[]{ns1 * n0 * rp};
                                        case -1:
                                            var ns2 = current.FacingOrientation;
                                            return new[]{ns2 * n0 * rp};
                                    }
                                }
                            }
                        }
                    }
                    return null;
                case BusbarType.SwitchboardACB_Down:
                case BusbarType.SwitchboardSwitchDisconnector_Down:
                    cns0 = cns0 ?? current.GetConnectors();
                    cns1 = cns1 ?? next.GetConnectors();
                    foreach (var con in cns0)
                    {
                        foreach (var con0 in cns1)
                        {
                            if (con.Origin.IsAlmostEqualTo(con0.Origin, 1.0 / 1000000000.0))
                            {
                                // The connector-1 branch negates both orientations, as the
                                // next-side Down case does.
                                if (con.Id == 1) 
                                {
                                    int rs = current.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger() == 1 ? -1 : 1;
                                    switch (rs) {
                                        case 1:
                                            var ns1 = current.HandOrientation;
                                            return new[]{-ns1 * n0};
                                        case -1:
                                            var ns2 = current.FacingOrientation;
                                            return new[]{-ns2 * n0};
                                    }
                                }
                                else
                                {
                                    int rp = current.get_Parameter(M_ParameterSet.RePhase.Guid).AsInteger() == 1 ? -1 : 1;
                                    int rs = current.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger() == 1 ? -1 : 1;
                                    switch (rs) {
                                        case 1:
                                            var ns1 = current.HandOrientation;
                                            return new[]{ns1 * n0 * rp};
                                        case -1:
                                            var ns2 = current.FacingOrientation;
                                            // In this case the rotated branch also negates
                                            // FacingOrientation, so the result is
                                            // -FacingOrientation·n0·rp.
                                            return new[]{-ns2 * n0 * rp};
                                    }
                                }
                            }
                        }
                    }
                    return null;
                case BusbarType.SwitchboardCableSwitch_Up:
                    // This is the same table as the next-side CableSwitch Up case, using current's
                    // raw RotateSwitchboard value and n0: n0 times (-HandOrientation for 0,
                    // FacingOrientation for 1).
                    int rsf = current.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger();
                    if (n0==1&&rsf==0) {
                        var ns1 = current.HandOrientation;
                        return new[]{-ns1};
                    }
                    if (n0==1&&rsf==1) {
                        var ns1 = current.FacingOrientation;
                        return new[]{ns1};
                    }
                    if (n0==-1&&rsf==0) {
                        var ns1 = current.HandOrientation;
                        return new[]{ns1};
                    }
                    if (n0==-1&&rsf==1) {
                        var ns1 = current.FacingOrientation;
                        return new[]{-ns1};
                    }
                    return null;
                case BusbarType.SwitchboardCableSwitch_Down:
                    // This reduces to -n0 times (HandOrientation for 0, FacingOrientation for 1).
                    // Flag values other than 0 or 1 give null.
                    int rsb = current.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid).AsInteger();
                    if (n0==1&&rsb==0) {
                        var nsh = current.HandOrientation;
                        return new[]{-nsh};
                    }
                    if (n0==1&&rsb==1) {
                        var nsf = current.FacingOrientation;
                        return new[]{-nsf};
                    }
                    if (n0==-1&&rsb==0) {
                        var nsh = current.HandOrientation;
                        return new[]{nsh};
                    }
                    if (n0==-1&&rsb==1) {
                        var nsf = current.FacingOrientation;
                        return new[]{nsf};
                    }
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Rotates -x about the axis y×x by angle+π/2. With y = (0,1,0) and x = (1,0,0) the axis is
        /// (0,0,-1): angle 0 gives (0,1,0), which is y, and angle π/2 gives (1,0,0), which is x.
        /// </summary>
        private XYZ RotateVector(XYZ y, XYZ x, double angle)
        {
            var trans = Transform.CreateRotationAtPoint(y.CrossProduct(x), angle + Math.PI / 2, XYZ.Zero);
            // The rotation is centred on XYZ.Zero, so OfPoint acts here as OfVector would.
            // Normalize keeps the result a unit vector for the tolerance comparisons.
            return trans.OfPoint(x.Negate()).Normalize();
        }
    }
}
