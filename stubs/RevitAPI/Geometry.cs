// Stand-in for Revit's RevitAPI.dll: points, vectors, transforms, curves and planes with real double math.
// Written for this project from its callers; not Autodesk code.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Immutable point or vector in feet.
    /// Tolerances: IsAlmostEqualTo(XYZ) uses a distance of 1e-9; IsAlmostEqualTo(XYZ, tolerance) compares the
    /// Euclidean distance between the two with the tolerance (so 0.5 means "within half a foot").
    /// Normalize() of the zero vector returns the zero vector (no exception).
    /// </summary>
    public class XYZ
    {
        internal const double DefaultTolerance = 1e-9;

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static XYZ Zero { get; } = new XYZ(0, 0, 0);

        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);

        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);

        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public double GetLength()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public XYZ Normalize()
        {
            double length = GetLength();
            if (length == 0)
            {
                return Zero;
            }
            return new XYZ(X / length, Y / length, Z / length);
        }

        public XYZ Negate()
        {
            return new XYZ(-X, -Y, -Z);
        }

        public double DotProduct(XYZ source)
        {
            return X * source.X + Y * source.Y + Z * source.Z;
        }

        public XYZ CrossProduct(XYZ source)
        {
            return new XYZ(
                Y * source.Z - Z * source.Y,
                Z * source.X - X * source.Z,
                X * source.Y - Y * source.X);
        }

        internal double DistanceTo(XYZ source)
        {
            return (this - source).GetLength();
        }

        /// <summary>Unsigned angle between the two vectors, in [0, pi]; 0 when either is the zero vector.</summary>
        public double AngleTo(XYZ source)
        {
            double lengths = GetLength() * source.GetLength();
            if (lengths == 0)
            {
                return 0;
            }
            double cos = DotProduct(source) / lengths;
            cos = Math.Max(-1.0, Math.Min(1.0, cos));
            return Math.Acos(cos);
        }

        public bool IsAlmostEqualTo(XYZ source)
        {
            return IsAlmostEqualTo(source, DefaultTolerance);
        }

        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            if (source == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(source));
            }
            return DistanceTo(source) <= tolerance;
        }

        public static XYZ operator +(XYZ left, XYZ right)
        {
            return new XYZ(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static XYZ operator -(XYZ left, XYZ right)
        {
            return new XYZ(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static XYZ operator -(XYZ source)
        {
            return source.Negate();
        }

        public static XYZ operator *(XYZ left, double value)
        {
            return new XYZ(left.X * value, left.Y * value, left.Z * value);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", X, Y, Z);
        }

        internal bool IsZeroLength()
        {
            return GetLength() <= DefaultTolerance;
        }

        /// <summary>Some unit vector perpendicular to this one (this one need not be unit).</summary>
        internal XYZ AnyPerpendicular()
        {
            XYZ n = Normalize();
            XYZ helper = Math.Abs(n.Z) < 0.9 ? BasisZ : BasisX;
            return helper.CrossProduct(n).Normalize();
        }
    }

    /// <summary>
    /// Affine transform: origin plus three basis vectors (columns). Rotations, translations and reflections
    /// are built with real math; a reflection gives a left-handed basis (negative determinant).
    /// </summary>
    public class Transform
    {
        internal Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; }

        public XYZ BasisX { get; }

        public XYZ BasisY { get; }

        public XYZ BasisZ { get; }

        public static Transform CreateTranslation(XYZ vector)
        {
            return new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        }

        /// <summary>Right-handed rotation by angle (radians) about the axis through the point.</summary>
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            Transform rotation = CreateRotation(axis, angle);
            // p' = R (p - o) + o  =>  translation part = o - R o
            XYZ translation = origin - rotation.OfVector(origin);
            return new Transform(translation, rotation.BasisX, rotation.BasisY, rotation.BasisZ);
        }

        internal static Transform CreateRotation(XYZ axis, double angle)
        {
            if (axis == null || axis.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The rotation axis must not be the zero vector.", nameof(axis));
            }
            XYZ k = axis.Normalize();
            return new Transform(XYZ.Zero, Rotate(XYZ.BasisX, k, angle), Rotate(XYZ.BasisY, k, angle), Rotate(XYZ.BasisZ, k, angle));
        }

        /// <summary>Reflection in the plane (stand-in helper used by mirroring).</summary>
        internal static Transform CreateReflection(Plane plane)
        {
            XYZ n = plane.Normal.Normalize();
            XYZ Reflect(XYZ v) => v - n * (2 * v.DotProduct(n));
            XYZ translation = n * (2 * plane.Origin.DotProduct(n));
            return new Transform(translation, Reflect(XYZ.BasisX), Reflect(XYZ.BasisY), Reflect(XYZ.BasisZ));
        }

        public XYZ OfPoint(XYZ point)
        {
            return Origin + OfVector(point);
        }

        public XYZ OfVector(XYZ vector)
        {
            return new XYZ(
                BasisX.X * vector.X + BasisY.X * vector.Y + BasisZ.X * vector.Z,
                BasisX.Y * vector.X + BasisY.Y * vector.Y + BasisZ.Y * vector.Z,
                BasisX.Z * vector.X + BasisY.Z * vector.Y + BasisZ.Z * vector.Z);
        }

        /// <summary>this * right: applies right first, then this.</summary>
        internal Transform Multiply(Transform right)
        {
            return new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));
        }

        /// <summary>Rodrigues' rotation of v about the unit axis k.</summary>
        private static XYZ Rotate(XYZ v, XYZ k, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return v * cos + k.CrossProduct(v) * sin + k * (k.DotProduct(v) * (1 - cos));
        }
    }

    public enum SetComparisonResult
    {
        Disjoint,
        Overlap,
        Subset,
        Superset,
        Equal,
    }

    public abstract class GeometryObject
    {
    }

    /// <summary>Closest point or intersection point of a curve query.</summary>
    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point)
        {
            XYZPoint = point;
        }

        public XYZ XYZPoint { get; }
    }

    public class IntersectionResultArray
    {
        private readonly List<IntersectionResult> items = new List<IntersectionResult>();

        public IntersectionResultArray()
        {
        }

        public int Size => items.Count;

        public IntersectionResult this[int index] => items[index];

        internal void Append(IntersectionResult item)
        {
            items.Add(item);
        }
    }

    public abstract class Curve : GeometryObject
    {
        /// <summary>Revit refuses curves shorter than about 1/32 inch.</summary>
        internal const double ShortCurveTolerance = 1.0 / 384.0;

        /// <summary>Distance within which two curves are taken to touch.</summary>
        internal const double IntersectionTolerance = 1e-6;

        internal abstract bool IsBound { get; }

        /// <summary>0 = start, 1 = end. Throws for unbound curves.</summary>
        public abstract XYZ GetEndPoint(int index);

        /// <summary>Closest point of the curve (within its bounds for a bound curve).</summary>
        public abstract IntersectionResult Project(XYZ point);

        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray);

        /// <summary>Copy of the curve moved by the transform (stand-in helper).</summary>
        internal abstract Curve Transformed(Transform transform);
    }

    /// <summary>
    /// Bound or unbound straight line. Direction is a unit vector; for a bound line Origin is the start point.
    /// Intersect with another line: a single crossing point (within 1e-6 ft) gives Overlap with one result;
    /// collinear lines give Equal (same segment), Subset/Superset (one inside the other) or Overlap with two
    /// results (the ends of the shared part; one result when they only touch end to end); otherwise Disjoint
    /// with a null array.
    /// </summary>
    public class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;
        private readonly bool isBound;

        private Line(XYZ origin, XYZ direction, XYZ end, bool isBound)
        {
            start = origin;
            this.end = end;
            Direction = direction;
            this.isBound = isBound;
        }

        public XYZ Origin => start;

        public XYZ Direction { get; }

        internal override bool IsBound => isBound;

        private double Length => isBound ? (end - start).GetLength() : double.PositiveInfinity;

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1 == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(endpoint1));
            }
            if (endpoint2 == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(endpoint2));
            }
            XYZ delta = endpoint2 - endpoint1;
            if (delta.GetLength() < ShortCurveTolerance)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            }
            return new Line(endpoint1, delta.Normalize(), endpoint2, true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (origin == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(origin));
            }
            if (direction == null || direction.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The direction must not be the zero vector.", nameof(direction));
            }
            return new Line(origin, direction.Normalize(), null, false);
        }

        public override XYZ GetEndPoint(int index)
        {
            if (!isBound)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The curve is unbound.");
            }
            switch (index)
            {
                case 0:
                    return start;
                case 1:
                    return end;
                default:
                    throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("The index must be 0 or 1.", nameof(index));
            }
        }

        public override IntersectionResult Project(XYZ point)
        {
            double t = (point - start).DotProduct(Direction);
            if (isBound)
            {
                t = Math.Max(0, Math.Min(Length, t));
            }
            return new IntersectionResult(start + Direction * t);
        }

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            if (!(curve is Line other))
            {
                throw new NotSupportedException("The stand-in intersects lines with lines only.");
            }

            XYZ cross = Direction.CrossProduct(other.Direction);
            if (cross.GetLength() < 1e-12)
            {
                return IntersectCollinear(other, out resultArray);
            }

            // Closest points of the two carrier lines.
            XYZ w = start - other.start;
            double b = Direction.DotProduct(other.Direction);
            double d = Direction.DotProduct(w);
            double e = other.Direction.DotProduct(w);
            double denominator = 1 - b * b;
            double s = (b * e - d) / denominator;
            double t = (e - b * d) / denominator;
            XYZ p = start + Direction * s;
            XYZ q = other.start + other.Direction * t;
            if (p.DistanceTo(q) > IntersectionTolerance || !Contains(s) || !other.Contains(t))
            {
                return SetComparisonResult.Disjoint;
            }
            resultArray = new IntersectionResultArray();
            resultArray.Append(new IntersectionResult(p));
            return SetComparisonResult.Overlap;
        }

        internal override Curve Transformed(Transform transform)
        {
            if (isBound)
            {
                return new Line(transform.OfPoint(start), transform.OfVector(Direction).Normalize(), transform.OfPoint(end), true);
            }
            return new Line(transform.OfPoint(start), transform.OfVector(Direction).Normalize(), null, false);
        }

        private bool Contains(double parameter)
        {
            return !isBound || (parameter >= -IntersectionTolerance && parameter <= Length + IntersectionTolerance);
        }

        private SetComparisonResult IntersectCollinear(Line other, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            // Parallel: same carrier only if the other start lies on this line.
            XYZ offset = other.start - start;
            XYZ perpendicular = offset - Direction * offset.DotProduct(Direction);
            if (perpendicular.GetLength() > IntersectionTolerance)
            {
                return SetComparisonResult.Disjoint;
            }
            if (!isBound || !other.isBound)
            {
                if (!isBound && !other.isBound)
                {
                    return SetComparisonResult.Equal;
                }
                return isBound ? SetComparisonResult.Subset : SetComparisonResult.Superset;
            }

            // Interval of the other segment in this line's parameter.
            double a0 = 0;
            double a1 = Length;
            double b0 = (other.start - start).DotProduct(Direction);
            double b1 = (other.end - start).DotProduct(Direction);
            if (b0 > b1)
            {
                double swap = b0;
                b0 = b1;
                b1 = swap;
            }
            double lo = Math.Max(a0, b0);
            double hi = Math.Min(a1, b1);
            double tol = IntersectionTolerance;
            if (lo > hi + tol)
            {
                return SetComparisonResult.Disjoint;
            }
            bool sameStart = Math.Abs(a0 - b0) <= tol;
            bool sameEnd = Math.Abs(a1 - b1) <= tol;
            if (sameStart && sameEnd)
            {
                return SetComparisonResult.Equal;
            }
            if (b0 <= a0 + tol && b1 >= a1 - tol)
            {
                return SetComparisonResult.Subset;
            }
            if (a0 <= b0 + tol && a1 >= b1 - tol)
            {
                return SetComparisonResult.Superset;
            }
            resultArray = new IntersectionResultArray();
            resultArray.Append(new IntersectionResult(start + Direction * lo));
            if (hi - lo > tol)
            {
                resultArray.Append(new IntersectionResult(start + Direction * hi));
            }
            return SetComparisonResult.Overlap;
        }
    }

    /// <summary>Circular arc in a plane (only built by dead code of the add-in).</summary>
    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xDirection, XYZ yDirection, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            XDirection = xDirection;
            YDirection = yDirection;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        internal XYZ Center { get; }

        internal double Radius { get; }

        internal XYZ XDirection { get; }

        internal XYZ YDirection { get; }

        internal double StartAngle { get; }

        internal double EndAngle { get; }

        internal override bool IsBound => true;

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            if (radius <= 0 || endAngle <= startAngle)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("Invalid arc radius or angles.");
            }
            return new Arc(plane.Origin, radius, plane.XVec, plane.YVec, startAngle, endAngle);
        }

        public override XYZ GetEndPoint(int index)
        {
            return PointAt(index == 0 ? StartAngle : EndAngle);
        }

        public override IntersectionResult Project(XYZ point)
        {
            XYZ local = point - Center;
            double angle = Math.Atan2(local.DotProduct(YDirection), local.DotProduct(XDirection));
            while (angle < StartAngle)
            {
                angle += 2 * Math.PI;
            }
            if (angle > EndAngle)
            {
                double toStart = GetEndPoint(0).DistanceTo(point);
                double toEnd = GetEndPoint(1).DistanceTo(point);
                angle = toStart <= toEnd ? StartAngle : EndAngle;
            }
            return new IntersectionResult(PointAt(angle));
        }

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            throw new NotSupportedException("The stand-in intersects lines with lines only.");
        }

        internal override Curve Transformed(Transform transform)
        {
            return new Arc(transform.OfPoint(Center), Radius, transform.OfVector(XDirection), transform.OfVector(YDirection), StartAngle, EndAngle);
        }

        private XYZ PointAt(double angle)
        {
            return Center + XDirection * (Radius * Math.Cos(angle)) + YDirection * (Radius * Math.Sin(angle));
        }
    }

    /// <summary>Plane with an origin, unit normal and an orthonormal in-plane basis.</summary>
    public class Plane : GeometryObject
    {
        private Plane(XYZ origin, XYZ xVec, XYZ yVec, XYZ normal)
        {
            Origin = origin;
            XVec = xVec;
            YVec = yVec;
            Normal = normal;
        }

        public XYZ Origin { get; }

        public XYZ Normal { get; }

        public XYZ XVec { get; }

        public XYZ YVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            if (normal == null || normal.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The normal must not be the zero vector.", nameof(normal));
            }
            XYZ n = normal.Normalize();
            XYZ x = n.AnyPerpendicular();
            XYZ y = n.CrossProduct(x).Normalize();
            return new Plane(origin, x, y, n);
        }

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
        {
            XYZ x = basisX.Normalize();
            XYZ y = basisY.Normalize();
            if (x.IsZeroLength() || y.IsZeroLength() || Math.Abs(x.DotProduct(y)) > 1e-9)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The basis vectors must be non-zero and perpendicular.");
            }
            return new Plane(origin, x, y, x.CrossProduct(y).Normalize());
        }
    }

    /// <summary>A face (the stand-in has no element geometry, so none is ever made).</summary>
    public class PlanarFace : GeometryObject
    {
        public XYZ Origin { get; }

        public XYZ FaceNormal { get; }
    }

    /// <summary>Element geometry; the stand-in has no solids, so it is empty unless it wraps an instance.</summary>
    public class GeometryElement : GeometryObject
    {
        private readonly List<GeometryObject> objects;

        internal GeometryElement(IEnumerable<GeometryObject> objects)
        {
            this.objects = new List<GeometryObject>(objects);
        }

        public IEnumerator<GeometryObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class GeometryInstance : GeometryObject
    {
        internal GeometryInstance(Transform transform)
        {
            Transform = transform;
        }

        public Transform Transform { get; }
    }

    public class Options
    {
        public Options()
        {
        }
    }

    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ()
        {
        }

        public XYZ Min { get; set; }

        public XYZ Max { get; set; }
    }

    /// <summary>Axis-aligned box given by two corners.</summary>
    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = new XYZ(Math.Min(minimumPoint.X, maximumPoint.X), Math.Min(minimumPoint.Y, maximumPoint.Y), Math.Min(minimumPoint.Z, maximumPoint.Z));
            MaximumPoint = new XYZ(Math.Max(minimumPoint.X, maximumPoint.X), Math.Max(minimumPoint.Y, maximumPoint.Y), Math.Max(minimumPoint.Z, maximumPoint.Z));
        }

        internal XYZ MinimumPoint { get; }

        internal XYZ MaximumPoint { get; }

        /// <summary>True when the boxes overlap or touch (within the tolerance).</summary>
        internal bool Intersects(Outline outline, double tolerance)
        {
            return MinimumPoint.X <= outline.MaximumPoint.X + tolerance && outline.MinimumPoint.X <= MaximumPoint.X + tolerance
                && MinimumPoint.Y <= outline.MaximumPoint.Y + tolerance && outline.MinimumPoint.Y <= MaximumPoint.Y + tolerance
                && MinimumPoint.Z <= outline.MaximumPoint.Z + tolerance && outline.MinimumPoint.Z <= MaximumPoint.Z + tolerance;
        }
    }
}
