// Stand-in for Revit's RevitAPI.dll, host side (not Revit API): building placement transforms for tests.
// Written for this project; not Autodesk code.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.StandIn
{
    /// <summary>Host side: transforms for Document.PlaceInstance.</summary>
    public static class HostTransforms
    {
        /// <summary>Instance at the origin with the given hand (X) and facing (Y) orientation; Z = X x Y.</summary>
        public static Transform Placement(XYZ origin, XYZ handOrientation, XYZ facingOrientation)
        {
            XYZ x = handOrientation.Normalize();
            XYZ y = facingOrientation.Normalize();
            return new Transform(origin, x, y, x.CrossProduct(y).Normalize());
        }
    }
}
