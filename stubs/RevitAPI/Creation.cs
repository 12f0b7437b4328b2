// Stand-in for Revit's RevitAPI.dll: the Autodesk.Revit.Creation factories (Application.Create, Document.Create).
// Written for this project from its callers; not Autodesk code.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application()
        {
        }

        public CategorySet NewCategorySet()
        {
            return new CategorySet();
        }

        public InstanceBinding NewInstanceBinding(CategorySet categorySet)
        {
            return new InstanceBinding(categorySet);
        }

        public TypeBinding NewTypeBinding(CategorySet categorySet)
        {
            return new TypeBinding(categorySet);
        }
    }

    public class ItemFactoryBase
    {
        internal ItemFactoryBase(Autodesk.Revit.DB.Document document)
        {
            Document = document;
        }

        internal Autodesk.Revit.DB.Document Document { get; }

        /// <summary>A model line on the sketch plane; the curve must lie in the plane.</summary>
        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            if (geometryCurve == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(geometryCurve));
            }
            if (sketchPlane == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(sketchPlane));
            }
            Plane plane = sketchPlane.GetPlane();
            // Only the end points of a bound curve are tested, so an unbound curve or one that
            // leaves the plane between its ends passes, unlike Revit, which requires the whole
            // curve in the sketch plane.
            if (geometryCurve.IsBound && !(OnPlane(plane, geometryCurve.GetEndPoint(0)) && OnPlane(plane, geometryCurve.GetEndPoint(1))))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("Curve must be in the plane.", nameof(geometryCurve));
            }
            Document.EnsureModifiable();
            ModelCurve curve = new ModelCurve(Document, geometryCurve, sketchPlane);
            Document.AddElement(curve);
            return curve;
        }

        /// <summary>A detail line in the view (a DetailArc for an arc).</summary>
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            if (geometryCurve == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(geometryCurve));
            }
            Document.EnsureModifiable();
            // The view argument is never read or checked, unlike Revit, which creates the detail
            // curve in that view.
            DetailCurve curve = geometryCurve is Arc arc ? new DetailArc(Document, arc) : new DetailCurve(Document, geometryCurve);
            Document.AddElement(curve);
            return curve;
        }

        private static bool OnPlane(Plane plane, XYZ point)
        {
            return Math.Abs((point - plane.Origin).DotProduct(plane.Normal)) < 1e-6;
        }
    }

    public class Document : ItemFactoryBase
    {
        internal Document(Autodesk.Revit.DB.Document document)
            : base(document)
        {
        }

        /// <summary>Places the symbol at the point with no rotation; the symbol must be active.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            CheckPlacement(location, symbol);
            // structuralType is ignored here, whereas Revit uses it to set the new instance's
            // structural type.
            return Document.CreateInstance(symbol, Transform.CreateTranslation(location), Document.LevelBelow(location.Z));
        }

        private void CheckPlacement(XYZ location, FamilySymbol symbol)
        {
            if (location == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(location));
            }
            if (symbol == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(symbol));
            }
            if (!symbol.IsActive)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The symbol is not active.", nameof(symbol));
            }
            Document.EnsureModifiable();
        }
    }
}
