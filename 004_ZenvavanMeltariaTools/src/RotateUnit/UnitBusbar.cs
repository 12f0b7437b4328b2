/*
 * Holds the shared state and geometry helpers for busbar pieces changed by the rotate tool, plus
 * the factory that picks a piece class from the family's busbar type. Create reads the type from
 * the symbol and the amperage from the instance, builds the matching subclass and fills
 * currentBusbarType and amperage. SetNextElement later compares against and writes back those two
 * values. It swaps the instance to another family type while carrying over amperage and the
 * special size values, and the rotate and mirror helpers move the element inside its own document.
 * ConnectorVectors gives a default outward vector per connector, and subclasses override it for
 * their own shapes.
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

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    /// <summary>
    /// Keeps the instance being changed together with its document. Both constructors take doc from
    /// the current instance.
    /// </summary>
    public abstract class BaseUnitBusbar
    {
        /// <summary>
        /// Set by UnitBusbar.Create, not by the constructors. SetNextElement does nothing when this
        /// already equals the requested type.
        /// </summary>
        protected internal BusbarType currentBusbarType;
        /// <summary>
        /// Target type that a subclass's Rotate picks just before calling SetNextElement.
        /// </summary>
        protected internal BusbarType nextBusBarType;
        /// <summary>
        /// Only the two-instance constructor sets this; otherwise it stays null.
        /// </summary>
        protected internal FamilyInstance previewBusbar;
        protected internal FamilyInstance currentBusbar;
        protected internal AmperageType amperage;
        protected internal Document doc;

        public BaseUnitBusbar(FamilyInstance fi)
        {
            currentBusbar = fi;
            doc = fi.Document;
        }

        public BaseUnitBusbar(FamilyInstance current, FamilyInstance preview)
        {
            currentBusbar = current;
            previewBusbar = preview;
            doc = currentBusbar.Document;
        }

        /// <summary>
        /// Rotates the instance by angle, in radians as ElementTransformUtils expects, about an
        /// axis through the midpoint of its first and last connector origins. Example: origins
        /// (0,0,0) and (2,4,0) give the centre (1,2,0), and the axis line runs from there to the
        /// centre plus axis.
        /// </summary>
        protected internal void RotateAroundCentroid(Transform t, double angle, XYZ axis)
        {
            var cons = currentBusbar.GetConnectors();
            // Only the first and last connectors enter the mean, so any middle connectors are
            // ignored. With a single connector both entries are the same point.
            var xyzs = new List<XYZ>        {
                cons.First().Origin,
                cons.Last().Origin,
            };

            double meanX = xyzs.Sum(e => e.X) / xyzs.Count;
            double meanY = xyzs.Sum(e => e.Y) / xyzs.Count;
            double meanZ = xyzs.Sum(e => e.Z) / xyzs.Count;
            XYZ cent = new XYZ(meanX, meanY, meanZ);
            ElementTransformUtils.RotateElement(doc, currentBusbar.Id, Line.CreateBound(cent, cent + axis), angle);
        }

        /// <summary>
        /// Changes the instance to the family type for nextBusBarType, and does nothing when the
        /// target is null or equals currentBusbarType. The base element for the type comes from the
        /// repository, and an existing symbol in the document is looked up first. If none is found,
        /// the family is loaded and its first symbol id is used.
        /// </summary>
        protected internal void SetNextElement(IRepository repo, AmperageType amperage, BusbarType? nextBusBarType)
        {
            if (nextBusBarType != null)
            {
                if (currentBusbarType != nextBusBarType)
                {
                    using (Operator o = new Operator())
                    {
                        Zenvavan.Meltaria.Base.Data.Element t;
                        ElementId typeId;
                        o.RunOperation(new GetBaseBusbar(repo, (BusbarType)nextBusBarType), out t).RunOperation(new GetExistFamilySymbol(doc, t), out typeId);
                        if (typeId == null)
                        {
                            IEnumerable<ElementId> output;
                            o.RunOperation(new LoadFamilyAndGetItSymbolIds(doc, new[] { t }), out output);
                            typeId = output.FirstOrDefault();
                        }


                        // When IsSpecial is 1, the As, Bs and Cs values are read into cs, az and
                        // by before ChangeTypeId. They are written back onto the instance after
                        // the type change, together with the IsSpecial flag, and only those that
                        // were read are set.
                        double? cs = null;
                        double? az = null;
                        double? by = null;

                        int? isSpecial = currentBusbar.get_Parameter(M_ParameterSet.IsSpecial.Guid)?.AsInteger();
                        if (isSpecial != null && isSpecial == 1)
                        {
                            cs = currentBusbar.get_Parameter(M_ParameterSet.As.Guid)?.AsDouble();
                            az = currentBusbar.get_Parameter(M_ParameterSet.Bs.Guid)?.AsDouble();
                            by = currentBusbar.get_Parameter(M_ParameterSet.Cs.Guid)?.AsDouble();
                        }

                        currentBusbar.ChangeTypeId(typeId);
                        // Amperage is stored as a double holding the enum's integer value, and
                        // Create reads it back by casting through int.
                        currentBusbar.get_Parameter(M_ParameterSet.Amperage.Guid).Set((double)(int)amperage);

                        if (isSpecial != null && isSpecial == 1)
                        {
                            currentBusbar.get_Parameter(M_ParameterSet.IsSpecial.Guid)?.Set(1);

                            if (cs != null)
                            {
                                currentBusbar.get_Parameter(M_ParameterSet.As.Guid)?.Set((double)cs);
                            }

                            if (az != null)
                            {
                                currentBusbar.get_Parameter(M_ParameterSet.Bs.Guid)?.Set((double)az);
                            }

                            if (by != null)
                            {
                                currentBusbar.get_Parameter(M_ParameterSet.Cs.Guid)?.Set((double)by);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the instance's FacingOrientation × HandOrientation matches BasisY ×
        /// BasisX of the given transform within 1e-9. Because of the cross product order, the
        /// target is the negated BasisZ for a right-handed transform.
        /// </summary>
        protected internal bool IsEqualsTrueMirrorPlanes(FamilyInstance fi, Transform t)
        {
            XYZ _basisX = t.BasisX;
            XYZ _basisY = t.BasisY;
            XYZ _basisZ = _basisY.CrossProduct(_basisX);
            if (fi.FacingOrientation.CrossProduct(fi.HandOrientation).IsAlmostEqualTo(_basisZ, 1e-09))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors the element in place, since mirrorCopies is false, and then reloads t0 from the
        /// element's total transform so the caller's transform matches the new placement.
        /// </summary>
        protected internal void Mirror(FamilyInstance el, ref Transform t0, Plane plane)
        {
            ElementTransformUtils.MirrorElements(doc, new[] { el.Id }, plane, false);
            t0 = el.GetTotalTransform();
        }
    }

    /// <summary>
    /// Adds the Rotate and Order operations that each piece class implements, the factory, and the
    /// default connector vectors.
    /// </summary>
    public abstract class UnitBusbar : BaseUnitBusbar
    {
        public abstract void Rotate(IRepository repo);

        public abstract void Order(IRepository repo);

        public UnitBusbar(FamilyInstance fi) : base(fi)
        { }

        public UnitBusbar(FamilyInstance current, FamilyInstance preview) : base(current, preview)
        { }

        /// <summary>
        /// Each listed busbar type maps to its own class; the plain and degree angle variants share
        /// one class, and FlangeTHorisontal maps to FlangeTHorisontalOuter. Every returned object
        /// gets currentBusbarType and amperage through its initializer.
        /// </summary>
        public static UnitBusbar Create(FamilyInstance fi)
        {
            // The busbar type comes from the symbol's parameter and the amperage from the
            // instance's parameter. Both parameters must exist, because the value is read straight
            // off the returned parameter.
            BusbarType type = (BusbarType)fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger();
            AmperageType amp = (AmperageType)(int)fi.get_Parameter(M_ParameterSet.Amperage.Guid).AsDouble();

            switch (type)
            {
                case BusbarType.AngleHorisontal:
                case BusbarType.AngleHorisontalDegree:
                    return new AngleHorisontal(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.AngleVertical:
                case BusbarType.AngleVerticalDegree:
                    return new AngleVertical(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.THorisontal:
                    return new THorisontal(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.TVertical:
                    return new TVertical(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.XHorisontal:
                    return new XHorisontal(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.XVertical:
                    return new XVertical(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.ZHorisontal:
                    return new ZHorisontal(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.ZVertical:
                    return new ZVertical(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.KombiLeft:
                    return new KombiLeft(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.KombiRight:
                    return new KombiRight(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.FlangeAngleVertical:
                    return new FlangeAngleVertical(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.FlangeAngleHorisontal:
                    return new FlangeAngleHorisontal(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.FlangeTVertical:
                    return new FlangeTVertical(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.FlangeTHorisontal:
                    return new FlangeTHorisontalOuter(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.FlangeZVertical:
                    return new FlangeZVertical(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.FlangeZHorisontal:
                    return new FlangeZHorisontal(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.FlangeKombiLeftVertical:
                    return new FlangeKombiLeftVertical(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.FlangeKombiLeftHorisontal:
                    return new FlangeKombiLeftHorisontal(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.FlangeKombiRightVertical:
                    return new FlangeKombiRightVertical(fi) { currentBusbarType = type, amperage = amp };
                case BusbarType.FlangeKombiRightHorisontal:
                    return new FlangeKombiRightHorisontal(fi) { currentBusbarType = type, amperage = amp };
                // Types not listed above are sorted by number. Below 200, DockingBlock becomes
                // StraightBusbars and any other value becomes PluginBusbars. From 200 up, a
                // remainder below 99 after dividing by 700 gives SwitchboardBusbar: 705 leaves 5
                // and qualifies, while 250 leaves 250 and returns null, so callers must handle
                // null.
                default:
                    if ((int)type < 200)
                    {
                        if (type == BusbarType.DockingBlock)
                        {
                            return new StraightBusbars(fi) { currentBusbarType = type, amperage = amp };
                        }
                        return new PluginBusbars(fi) { currentBusbarType = type, amperage = amp };
                    }
                    if ((int)type % 700 < 99)
                    {
                        return new SwitchboardBusbar(fi) { currentBusbarType = type, amperage = amp };
                    }
                    return null;
            }
        }

        /// <summary>
        /// Builds one Vector per connector whose connected state equals isConnected, in one of
        /// three modes chosen by currentBusbarType. Returns null when nothing matches or the
        /// instance has no connectors.
        /// </summary>
        public virtual IEnumerable<Vector> ConnectorVectors(bool isConnected)
        {
            var cons = currentBusbar.GetConnectors();
            if (cons != null && cons.Count > 0)
            {
                var t = currentBusbar.GetTotalTransform();
                var vectors = new List<Vector>();

                // Default mode: every non-utility connector points from the instance origin out to
                // the connector, with BasisZ as up.
                if (currentBusbarType != BusbarType.FlangeStraight && currentBusbarType != BusbarType.DockingBlockBoltOn)
                {
                    for (int i = 0; i < cons.Count; i++)
                    {
                        var con = cons[i];
                        if (!con.Utility)
                        {
                            if (isConnected ? con.IsConnected : !con.IsConnected)
                            {
                                Vector v = new Vector
                                {
                                    Direction = (con.Origin - t.Origin).Normalize(),
                                    Origin = con.Origin,
                                    UpDirection = t.BasisZ
                                };
                                vectors.Add(v);
                            }
                        }
                    }
                }
                else if (currentBusbarType == BusbarType.DockingBlockBoltOn)
                {
                    // DockingBlockBoltOn mode: directions follow HandOrientation, negated for the
                    // connector described as "1", so the two sides face opposite ways whatever the
                    // origin's position.
                    for (int i = 0; i < cons.Count; i++)
                    {
                        var con = cons[i];
                        if (!con.Utility)
                        {
                            if (isConnected ? con.IsConnected : !con.IsConnected)
                            {
                                Vector v = new Vector
                                {
                                    Direction = !string.IsNullOrEmpty(con.Description) && con.Description == "1"
                                        ? currentBusbar.HandOrientation.Negate()
                                        : currentBusbar.HandOrientation,
                                    Origin = con.Origin,
                                    UpDirection = t.BasisZ
                                };
                                vectors.Add(v);
                            }
                        }
                    }
                }
                else
                {
                    // FlangeStraight mode: only the first non-utility connector is reported,
                    // pointing from the first utility connector toward it. A vector is added only
                    // when both connectors exist.
                    var main = cons.FirstOrDefault(e => !e.Utility);
                    if (isConnected ? main.IsConnected : !main.IsConnected)
                    {
                        var utility = cons.FirstOrDefault(e => e.Utility);
                        if (main != null && utility != null)
                        {
                            Vector v = new Vector
                            {
                                Direction = (main.Origin - utility.Origin).Normalize(),
                                Origin = main.Origin,
                                UpDirection = t.BasisZ
                            };
                            vectors.Add(v);
                        }
                    }
                }

                // Null instead of an empty list, the same convention the subclass overrides use.
                var result = vectors.Count > 0 ? vectors : null;
                vectors = null;
                return result;
            }
            return null;
        }
    }
}
