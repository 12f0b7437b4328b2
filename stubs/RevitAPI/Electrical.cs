// Stand-in for Revit's RevitAPI.dll: MEP curves (cable trays, conduits), their types and the document's
// cable tray size list. Written for this project from its callers; not Autodesk code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A straight MEP run along a bound line. Connector 0 sits at the start and points backwards, connector 1
    /// at the end and points forwards; both have BasisY = the curve normal ("up" of the section) and
    /// BasisX = BasisY x BasisZ. Built-in parameters: RBS_OFFSET_PARAM (live: middle elevation above the
    /// reference level, setting it moves the run vertically; read-only for vertical runs) and
    /// ELEC_RACEWAY_BOTTOM_OFFSET (offset minus half the height).
    /// </summary>
    public class MEPCurve : Element, ICurveHolder, IConnectorOwner
    {
        private Line curve;
        private XYZ normal;
        private ElementId typeId;
        private readonly Connector[] connectors;

        internal MEPCurve(Document document, BuiltInCategory category, ElementId typeId, Line curve, ElementId levelId)
            : base(document, category, string.Empty)
        {
            this.typeId = typeId;
            this.curve = curve;
            LevelId = levelId;
            normal = DefaultNormal(curve.Direction);
            connectors = new[]
            {
                new Connector(this, 0, string.Empty, null),
                new Connector(this, 1, string.Empty, null),
            };
            SetNameInternal(document.GetElement(typeId)?.Name ?? string.Empty);
            AddComputedParameters();
        }

        public ConnectorManager ConnectorManager => ConnectorManager.For(this);

        public override Location Location => new LocationCurve(this);

        internal ElementId LevelId { get; }

        public override ElementId GetTypeId()
        {
            return typeId;
        }

        public override ElementId ChangeTypeId(ElementId newTypeId)
        {
            if (newTypeId == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(newTypeId));
            }
            Element type = Document.GetElement(newTypeId);
            Element current = Document.GetElement(typeId);
            if (type == null || current == null || type.GetType() != current.GetType())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a type of this kind of element.", nameof(newTypeId));
            }
            Document.EnsureModifiable();
            typeId = newTypeId;
            SetNameInternal(type.Name);
            return Id;
        }

        IEnumerable<Connector> IConnectorOwner.OwnedConnectors => connectors;

        Curve ICurveHolder.HeldCurve => curve;

        /// <summary>The "up" vector of the section (cable trays expose it as CurveNormal).</summary>
        internal XYZ Normal => normal;

        internal Line Line => curve;

        internal override bool IsModelElement => true;

        internal override Transform GetConnectorFrame(Connector connector)
        {
            XYZ z = connector.Id == 0 ? curve.Direction.Negate() : curve.Direction;
            XYZ origin = curve.GetEndPoint(connector.Id == 0 ? 0 : 1);
            XYZ y = normal;
            XYZ x = y.CrossProduct(z).Normalize();
            return new Transform(origin, x, y, z);
        }

        internal override Outline GetExtents()
        {
            // Every axis is padded by half the larger of width and height. For example, a default
            // 1 by 1/3 ft tray from (0,0,0) to (10,0,0) gets a box from (-0.5,-0.5,-0.5) to
            // (10.5,0.5,0.5). Revit's bounding box follows the tray's real section, so in Revit it
            // would span only ±1/6 ft in Z.
            double half = Math.Max(SizeOf(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM), SizeOf(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM)) / 2;
            XYZ a = curve.GetEndPoint(0);
            XYZ b = curve.GetEndPoint(1);
            return new Outline(
                new XYZ(Math.Min(a.X, b.X) - half, Math.Min(a.Y, b.Y) - half, Math.Min(a.Z, b.Z) - half),
                new XYZ(Math.Max(a.X, b.X) + half, Math.Max(a.Y, b.Y) + half, Math.Max(a.Z, b.Z) + half));
        }

        internal override bool ApplyTransform(Transform transform)
        {
            curve = (Line)curve.Transformed(transform);
            normal = transform.OfVector(normal).Normalize();
            return true;
        }

        internal override Element CreateCopy()
        {
            MEPCurve copy = CreateSameKind();
            copy.normal = normal;
            foreach (Parameter parameter in ParameterList.Where(p => p.Getter == null))
            {
                Parameter existing = parameter.BuiltInId != BuiltInParameter.INVALID ? copy.get_Parameter(parameter.BuiltInId) : null;
                if (existing != null)
                {
                    existing.RawValue = parameter.RawValue;
                }
                else
                {
                    copy.AddParameter(parameter.CloneFor(copy));
                }
            }
            copy.CopyEntitiesFrom(this);
            return copy;
        }

        internal virtual MEPCurve CreateSameKind()
        {
            return new MEPCurve(Document, BuiltInCategory, typeId, curve, LevelId);
        }

        internal override object CaptureExtra()
        {
            return Tuple.Create(curve, normal, typeId);
        }

        internal override void RestoreExtra(object state)
        {
            Tuple<Line, XYZ, ElementId> saved = (Tuple<Line, XYZ, ElementId>)state;
            curve = saved.Item1;
            normal = saved.Item2;
            typeId = saved.Item3;
        }

        /// <summary>Horizontal runs: Z made perpendicular to the run; vertical runs: Y.</summary>
        internal static XYZ DefaultNormal(XYZ direction)
        {
            XYZ projected = XYZ.BasisZ - direction * XYZ.BasisZ.DotProduct(direction);
            if (projected.GetLength() < 1e-9)
            {
                return XYZ.BasisY;
            }
            return projected.Normalize();
        }

        private bool IsVertical => Math.Abs(curve.Direction.Z) > 1 - 1e-9;

        private double MiddleElevation => (curve.GetEndPoint(0).Z + curve.GetEndPoint(1).Z) / 2 - Document.ReferenceElevation(LevelId);

        private double SizeOf(BuiltInParameter parameterId)
        {
            return get_Parameter(parameterId)?.AsDouble() ?? 0;
        }

        private void AddComputedParameters()
        {
            AddParameter(Parameter.CreateComputed(this, BuiltInParameter.RBS_OFFSET_PARAM, StorageType.Double,
                () => MiddleElevation,
                value => MoveVertically(Convert.ToDouble(value, CultureInfo.InvariantCulture) - MiddleElevation),
                () => IsVertical));
            AddParameter(Parameter.CreateComputed(this, BuiltInParameter.ELEC_RACEWAY_BOTTOM_OFFSET, StorageType.Double,
                () => MiddleElevation - SizeOf(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM) / 2,
                value => MoveVertically(Convert.ToDouble(value, CultureInfo.InvariantCulture) - (MiddleElevation - SizeOf(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM) / 2)),
                () => IsVertical));
        }

        private bool MoveVertically(double delta)
        {
            curve = (Line)curve.Transformed(Transform.CreateTranslation(new XYZ(0, 0, delta)));
            return true;
        }
    }

    public class MEPSize
    {
        public MEPSize(double nominalDiameter, double innerDiameter, double outerDiameter, bool usedInSizeLists, bool usedInSizing)
        {
            // Only the nominal diameter is kept; the inner and outer diameters and both usage
            // flags are dropped, whereas Revit's MEPSize stores them and returns them through
            // InnerDiameter, OuterDiameter, UsedInSizeLists and UsedInSizing.
            NominalDiameter = nominalDiameter;
        }

        public double NominalDiameter { get; }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    /// <summary>
    /// A cable tray between two points. Width and height (RBS_CABLETRAY_WIDTH_PARAM / _HEIGHT_PARAM) start at
    /// the type's DefaultWidth / DefaultHeight. CurveNormal is the section's "up" vector: world Z made
    /// perpendicular to the run for non-vertical runs, Y for vertical runs; it turns with the tray.
    /// </summary>
    public class CableTray : MEPCurve
    {
        internal CableTray(Document document, ElementId typeId, Line curve, ElementId levelId)
            : base(document, BuiltInCategory.OST_CableTray, typeId, curve, levelId)
        {
        }

        public XYZ CurveNormal => Normal;

        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            CableTrayType type = document.GetElement(cableTrayType) as CableTrayType;
            if (type == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a cable tray type of this document.", nameof(cableTrayType));
            }
            Line line = document.CheckRun(startPoint, endPoint, levelId);
            document.EnsureModifiable();
            CableTray tray = new CableTray(document, cableTrayType, line, levelId);
            tray.AddParameter(Parameter.CreateBuiltIn(tray, BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, StorageType.Double, ParameterOrigin.BuiltIn));
            tray.AddParameter(Parameter.CreateBuiltIn(tray, BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, StorageType.Double, ParameterOrigin.BuiltIn));
            tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).RawValue = type.DefaultWidth;
            tray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).RawValue = type.DefaultHeight;
            document.AddElement(tray);
            return tray;
        }

        internal override MEPCurve CreateSameKind()
        {
            return new CableTray(Document, GetTypeId(), Line, LevelId);
        }
    }

    /// <summary>A conduit (the add-in looks for them; the stand-in creates none).</summary>
    public class Conduit : MEPCurve
    {
        internal Conduit(Document document, ElementId typeId, Line curve, ElementId levelId)
            : base(document, BuiltInCategory.OST_Conduit, typeId, curve, levelId)
        {
        }
    }

    /// <summary>
    /// A cable tray type. Its default fittings are the ElementId parameters RBS_CURVETYPE_DEFAULT_ELBOW_PARAM,
    /// _HORIZONTAL_BEND_PARAM and _TEE_PARAM.
    /// </summary>
    public class CableTrayType : ElementType
    {
        internal CableTrayType(Document document, string name)
            : base(document, BuiltInCategory.OST_CableTray, name)
        {
        }

        /// <summary>Width given to new trays of this type (feet).</summary>
        internal double DefaultWidth => 1.0;

        /// <summary>Height given to new trays of this type (feet).</summary>
        internal double DefaultHeight => 1.0 / 3.0;

        internal override ElementType CreateDuplicate(string name)
        {
            return new CableTrayType(Document, name);
        }

        internal static CableTrayType CreateInternal(Document document, string name)
        {
            CableTrayType type = new CableTrayType(document, name);
            foreach (BuiltInParameter parameterId in new[]
            {
                BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM,
                BuiltInParameter.RBS_CURVETYPE_DEFAULT_HORIZONTAL_BEND_PARAM,
                BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM,
            })
            {
                type.AddParameter(Parameter.CreateBuiltIn(type, parameterId, StorageType.ElementId, ParameterOrigin.BuiltIn));
            }
            return type;
        }
    }

    /// <summary>The document's list of cable tray sizes.</summary>
    public class CableTraySizes
    {
        private readonly Document document;

        internal CableTraySizes(Document document)
        {
            this.document = document;
        }

        public static CableTraySizes GetCableTraySizes(Document document)
        {
            return document.TraySizes;
        }

        public void AddSize(MEPSize sizeToAdd)
        {
            if (sizeToAdd == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(sizeToAdd));
            }
            document.EnsureModifiable();
            if (Sizes.Any(s => Math.Abs(s.NominalDiameter - sizeToAdd.NominalDiameter) < 1e-9))
            {
                return;
            }
            Sizes.Add(sizeToAdd);
            Sizes.Sort((a, b) => a.NominalDiameter.CompareTo(b.NominalDiameter));
        }

        public CableTraySizeIterator GetCableTraySizesIterator()
        {
            return new CableTraySizeIterator(Sizes.ToList());
        }

        internal List<MEPSize> Sizes { get; set; } = new List<MEPSize>();
    }

    public class CableTraySizeIterator
    {
        private readonly List<MEPSize> sizes;
        private int position = -1;

        internal CableTraySizeIterator(List<MEPSize> sizes)
        {
            this.sizes = sizes;
        }

        public MEPSize Current => position >= 0 && position < sizes.Count ? sizes[position] : null;

        public bool MoveNext()
        {
            if (position < sizes.Count)
            {
                position++;
            }
            return position < sizes.Count;
        }
    }
}
