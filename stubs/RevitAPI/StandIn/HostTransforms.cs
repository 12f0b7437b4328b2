// Stand-in for Revit's RevitAPI.dll, host side (not Revit API): building placement transforms for tests.
// Written for this project; not Autodesk code.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.StandIn
{
    /// <summary>Host side: transforms for Document.PlaceInstance and UIDocument.EnqueuePlacement.</summary>
    public static class HostTransforms
    {
        /// <summary>Origin and basis as given (a left-handed basis places a mirrored instance).</summary>
        public static Transform Create(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            return new Transform(origin, basisX, basisY, basisZ);
        }

        /// <summary>Instance at the origin with the given hand (X) and facing (Y) orientation; Z = X x Y.</summary>
        public static Transform Placement(XYZ origin, XYZ handOrientation, XYZ facingOrientation)
        {
            XYZ x = handOrientation.Normalize();
            XYZ y = facingOrientation.Normalize();
            return new Transform(origin, x, y, x.CrossProduct(y).Normalize());
        }

        /// <summary>first then second: second * first.</summary>
        public static Transform Then(Transform first, Transform second)
        {
            return second.Multiply(first);
        }
    }
}
