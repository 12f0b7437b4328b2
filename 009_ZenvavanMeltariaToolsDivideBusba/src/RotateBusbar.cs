/*
 * Three ways to turn a busbar instance so that it lies along a cable tray. RotateBusbar3 takes the
 * tray's curve. It first turns the instance in plan about a vertical axis, skipping this for a
 * vertical tray. It then tilts the instance about its Y axis to match the full direction, and
 * finally rolls it about the tray axis so that its Y follows the tray's CurveNormal. RotateBusbar0
 * and RotateBusbar00 take the connector ends. They turn in plan, tilt when the ends differ in
 * height, and add a quarter turn for vertical runs. They differ only in the final roll. Every
 * stage reads the instance transform again after a rotation, because the next angle is measured
 * against the rotated axes.
 */
using static Zenvavan.CachedDocs;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;
using static Autodesk.Revit.UI.Selection.Selection;

namespace Zenvavan.Meltaria.Tools.DivideBusbar.Cmd
{
    internal class RotateBusbar3 : IOperation
    {
        private readonly Documents docs;
        private readonly FamilyInstance fi;
        private readonly IEnumerable<Connector> cableCons;
        private readonly CableTray cable;
        private readonly BusbarLine busbar;
        public RotateBusbar3(Documents docs, FamilyInstance fi, IEnumerable<Connector> cableCons, CableTray cable, BusbarLine busbar)
        {
            this.docs = docs;
            this.fi = fi;
            this.cableCons = cableCons;
            this.cable = cable;
            this.busbar = busbar;
        }
        public Status Set()
        {
            //find cable direction and get starting point + endPoint
            XYZ cableStartPoint = cable.GetCurve().GetEndPoint(0);
            XYZ cableEndPoint = cable.GetCurve().GetEndPoint(1);

            // A tray direction at zero or pi angle to Z has no plan direction, so the plan turn is
            // skipped.
            double angleZ = AngleBetweenThreePoints((cableEndPoint - cableStartPoint).Normalize(), XYZ.BasisZ);
            // This transform is refreshed after each rotation it affects. Stale axes would give
            // wrong angles for the next stage.
            Transform fiTran = fi.GetTransform();
            if (!(Math.Abs(angleZ) < 1e-06 || Math.PI - Math.Abs(angleZ) < 1e-06))
            {
                //projecting points , so the angle between them will be found
                XYZ proj1 = new XYZ(cableEndPoint.X, cableEndPoint.Y, cableStartPoint.Z);
                XYZ cableDirectionProj = (proj1 - cableStartPoint).Normalize();
                XYZ fiVector = fiTran.BasisX;
                double angle = AngleBetweenThreePoints(fiVector, cableDirectionProj);

                if (Math.Abs(angle) > 1e-06)
                {
                    //ensures the direction of angle
                    if (cableDirectionProj.DotProduct(XYZ.BasisY) < 0)
                        angle = -angle;
                    //for the some cables we should think additionaly
                    if (cableDirectionProj.DotProduct(XYZ.BasisX.Negate()) < 0)
                        angle = -angle;

                    // The axis runs downward, from one foot above the origin to the origin itself.
                    // Swapping its end points would reverse the sense of the same angle. The
                    // origin lies on the axis, so it does not move.
                    Line axle = Line.CreateBound(fiTran.Origin + XYZ.BasisZ, fiTran.Origin);
                    ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, angle);
                    fiTran = fi.GetTransform();
                }
            }
            // The second stage compares the instance X with the full 3D tray direction. The sign
            // is flipped when the tray descends along Z.
            var cableDirection = (cableEndPoint - cableStartPoint).Normalize();
            var initFiVector = fiTran.BasisX;
            double angle1 = AngleBetweenThreePoints(initFiVector, cableDirection);

            if (Math.Abs(angle1) > 1e-06)
            {
                if (cableDirection.DotProduct(XYZ.BasisZ) < 0)
                    angle1 = -angle1;
                
                // The tilt axis runs along the instance Y through its origin, pointing from origin
                // plus Y back to the origin.
                Line axle = Line.CreateBound(fiTran.Origin + fiTran.BasisY, fiTran.Origin);
                ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, angle1);
                fiTran = fi.GetTransform();
            }

            //turn the instance about the cable axis so that its Y axis follows the cable normal
            initFiVector = fiTran.BasisY;
            double angle2 = AngleBetweenThreePoints(initFiVector, cable.CurveNormal);

            if (Math.Abs(angle2) > 1e-06)
            {
                Line axle = null;
                // The roll axis is oriented from the end that the instance Y points away from.
                // This fixes which way a positive angle turns.
                if (initFiVector.DotProduct(cableStartPoint - cableEndPoint) > 0)
                {
                    axle = Line.CreateBound(cableEndPoint, cableStartPoint);
                }
                else
                {
                    axle = Line.CreateBound(cableStartPoint, cableEndPoint);
                }

                //hiding the angle error 
                Transform rotTr = Transform.CreateRotationAtPoint(axle.Direction, -angle2, fiTran.BasisY);
                // The trial rotation is applied only to the Y vector. OfVector ignores the
                // translation part, so the point argument does not affect l. When the rotated Y
                // ends up perpendicular to the normal, or its dot product reaches magnitude 1, the
                // opposite sign is used.
                var l = rotTr.OfVector(fiTran.BasisY).DotProduct(cable.CurveNormal);
                if (!(Math.Abs(l) > 1e-06 && Math.Abs(l) < 1))
                    angle2 = -angle2;
                ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, angle2);
            }
            return Status.Run();
        }
        /// <summary>
        /// Returns the unsigned AngleTo result, negated when the dot product is negative, which
        /// means when the angle exceeds a right angle. Vectors 120° apart give -120°, and vectors
        /// 60° apart give +60°. The sign does not depend on which side one vector lies from the
        /// other.
        /// </summary>
        public double AngleBetweenThreePoints(XYZ normal_0, XYZ normal_1)
        {
            double angle = normal_0.AngleTo(normal_1);
            if (normal_1.DotProduct(normal_0) < 0)
            {
                angle = -angle;
            }
            return angle;
        }
    }
    internal class RotateBusbar0 : IOperation
    {
        private readonly Documents docs;
        private readonly FamilyInstance fi;
        private readonly IEnumerable<Connector> cableCons;
        private readonly BusbarLine busbar;
        public RotateBusbar0(Documents docs, FamilyInstance fi, IEnumerable<Connector> cableCons, BusbarLine busbar)
        {
            this.docs = docs;
            this.fi = fi;
            this.cableCons = cableCons;
            this.busbar = busbar;
        }
        public Status Set()
        {
            XYZ lastCon = cableCons.Last().Origin;
            XYZ firstCon = cableCons.First().Origin;
            Transform tr = fi.GetTransform();
            // The connector span is flattened to the instance's height for the plan turn.
            // direction keeps the full 3D slope.
            XYZ cableVect2d = new XYZ(lastCon.X, lastCon.Y, tr.Origin.Z) - new XYZ(firstCon.X, firstCon.Y, tr.Origin.Z);
            XYZ direction = (lastCon - firstCon).Normalize();

            double angle = (-tr.BasisX).AngleTo(cableVect2d);
            double angle2 = cableVect2d.AngleTo(XYZ.BasisY);

            // Both branches need angle2 below a right angle, so this negates whenever the plan
            // span has a positive Y part. The only exception is angle being exactly a right angle.
            // A span pointing along +Y has angle2 0 and is negated.
            if ((angle > Math.PI * 0.5 && angle2 < Math.PI * 0.5) || (angle < Math.PI * 0.5 && angle2 < Math.PI * 0.5)) { angle = -angle; }
            // Unlike RotateBusbar3, this axis points upward.
            Line axle = Line.CreateBound(tr.Origin, tr.Origin + XYZ.BasisZ);
            ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, angle);

            if (!(Math.Abs(lastCon.Z - firstCon.Z) < 1e-07))
            {
                // The tilt is the elevation of the run. A rise of 1 over a plan run of 1 gives
                // pi/4.
                angle = cableVect2d.AngleTo(direction);
                tr = fi.GetTransform();
                axle = Line.CreateUnbound(tr.Origin, tr.BasisY);

                if (direction.AngleTo(tr.BasisX) < Math.PI * 0.5) { angle = -angle; }
                // A descending run that is not vertical is turned by pi minus the angle, so the
                // instance points down the slope.
                if (lastCon.Z < firstCon.Z && !Util.IsVertical(direction)) { angle = -angle + Math.PI; }

                ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, angle);
                // For a vertical run, if the instance X is still perpendicular to the direction
                // after the tilt, an extra quarter turn about its Y aligns it.
                if (Util.IsVertical(direction))
                {
                    tr = fi.GetTransform();
                    if (Math.Abs(tr.BasisX.AngleTo(direction) - Math.PI * 0.5) < 1e-07)
                    {
                        axle = Line.CreateUnbound(tr.Origin, tr.BasisY);
                        ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, -Math.PI * 0.5);
                    }
                }
            }
            tr = fi.GetTransform();
            Transform conTr = cableCons.ElementAt(0).CoordinateSystem;
            // The roll is a right angle minus the angle between the instance Y and the first
            // connector's Y. Parallel axes give a 90° roll, and perpendicular axes give none.
            angle = tr.BasisY.AngleTo(conTr.BasisY);
            axle = Line.CreateUnbound(tr.Origin, tr.BasisX);
            ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, -angle + Math.PI * 0.5);
            if(busbar != null)
            {
                if(busbar.PositionType == PositionType.Horizontal)
                {
                    axle = Line.CreateUnbound(tr.Origin, direction);
                    ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, Math.PI * 0.5);
                }
            }
            return Status.Run();
        }
    }
    /// <summary>
    /// Repeats the plan and tilt stages of RotateBusbar0 unchanged. Only the final roll differs:
    /// here it uses the tray's CurveNormal, not a connector axis.
    /// </summary>
    internal class RotateBusbar00 : IOperation
    {
        private readonly Documents docs;
        private readonly FamilyInstance fi;
        private readonly IEnumerable<Connector> cableCons;
        private readonly CableTray cable;
        private readonly BusbarLine busbar;
        public RotateBusbar00(Documents docs, FamilyInstance fi, IEnumerable<Connector> cableCons, CableTray cable, BusbarLine busbar)
        {
            this.docs = docs;
            this.fi = fi;
            this.cableCons = cableCons;
            this.cable = cable;
            this.busbar = busbar;
        }
        public Status Set()
        {
            XYZ lastCon = cableCons.Last().Origin;
            XYZ firstCon = cableCons.First().Origin;
            Transform tr = fi.GetTransform();
            XYZ cableVect2d = new XYZ(lastCon.X, lastCon.Y, tr.Origin.Z) - new XYZ(firstCon.X, firstCon.Y, tr.Origin.Z);
            XYZ direction = (lastCon - firstCon).Normalize();

            double angle = (-tr.BasisX).AngleTo(cableVect2d);
            double angle2 = cableVect2d.AngleTo(XYZ.BasisY);

            if ((angle > Math.PI * 0.5 && angle2 < Math.PI * 0.5) || (angle < Math.PI * 0.5 && angle2 < Math.PI * 0.5)) { angle = -angle; }
            Line axle = Line.CreateBound(tr.Origin, tr.Origin + XYZ.BasisZ);
            ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, angle);

            if (!(Math.Abs(lastCon.Z - firstCon.Z) < 1e-07))
            {
                angle = cableVect2d.AngleTo(direction);
                tr = fi.GetTransform();
                axle = Line.CreateUnbound(tr.Origin, tr.BasisY);

                if (direction.AngleTo(tr.BasisX) < Math.PI * 0.5) { angle = -angle; }
                if (lastCon.Z < firstCon.Z && !Util.IsVertical(direction)) { angle = -angle + Math.PI; }

                ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, angle);
                if (Util.IsVertical(direction))
                {
                    tr = fi.GetTransform();
                    if (Math.Abs(tr.BasisX.AngleTo(direction) - Math.PI * 0.5) < 1e-07)
                    {
                        axle = Line.CreateUnbound(tr.Origin, tr.BasisY);
                        ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, -Math.PI * 0.5);
                    }
                }
            }
            // The final roll is about HandOrientation through the origin and brings
            // FacingOrientation onto the tray's CurveNormal. tr may be stale at this point, but
            // only its origin is used, and the rotations have not moved it.
            XYZ fiNorm = fi.FacingOrientation;
            XYZ cableNorm = cable.CurveNormal;
            angle = fiNorm.AngleTo(cableNorm);
            axle = Line.CreateUnbound(tr.Origin, fi.HandOrientation);
            // AngleTo is unsigned, so the turn takes its sign from the side of the normal about the hand axis.
            if (fiNorm.CrossProduct(cableNorm).DotProduct(fi.HandOrientation) > 0) { angle = -angle; }
            ElementTransformUtils.RotateElement(docs.Doc, fi.Id, axle, -angle);
            return Status.Run();
        }
        private double AngleBetween(XYZ norm1, XYZ norm2)
        {
            var perpDot = norm1.X * norm2.Y - norm2.X * norm1.Y;
            var dot = norm1.X * norm2.X + norm1.Y * norm2.Y;
            return Math.Atan2(perpDot, dot);
        }
    }
}
