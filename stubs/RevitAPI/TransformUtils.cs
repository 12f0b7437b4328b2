// Stand-in for Revit's RevitAPI.dll: moving, rotating, mirroring and copying elements.
// Written for this project from its callers; not Autodesk code.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Rigid moves of elements. Family instances get a new transform (so LocationPoint, Hand/Facing
    /// orientation, connector origins and frames follow); cable trays and model lines get a new curve (and
    /// trays a turned CurveNormal). Links between connectors are kept; attached elements are not dragged along.
    /// </summary>
    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            Element element = Target(document, elementToMove);
            if (translation == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(translation));
            }
            document.EnsureModifiable();
            Apply(element, Transform.CreateTranslation(translation));
        }

        /// <summary>Right-handed rotation by angle (radians) about the axis line (bound or unbound).</summary>
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            Element element = Target(document, elementToRotate);
            if (axis == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(axis));
            }
            document.EnsureModifiable();
            Apply(element, Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        }

        /// <summary>
        /// Mirrors in the plane. mirrorCopies = false mirrors the elements themselves (an instance's transform
        /// becomes left-handed) and returns an empty list; true mirrors copies and returns their ids.
        /// </summary>
        public static IList<ElementId> MirrorElements(Document document, ICollection<ElementId> elementsToMirror, Plane plane, bool mirrorCopies)
        {
            if (elementsToMirror == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(elementsToMirror));
            }
            if (plane == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(plane));
            }
            List<Element> targets = elementsToMirror.Select(id => Target(document, id)).ToList();
            document.EnsureModifiable();
            Transform reflection = Transform.CreateReflection(plane);
            List<ElementId> created = new List<ElementId>();
            foreach (Element element in targets)
            {
                Element subject = element;
                if (mirrorCopies)
                {
                    subject = Copy(document, element);
                    created.Add(subject.Id);
                }
                Apply(subject, reflection);
            }
            return created;
        }

        /// <summary>Copies the element (same type, parameter values and storage, no links) moved by the translation.</summary>
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation)
        {
            Element element = Target(document, elementToCopy);
            if (translation == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(translation));
            }
            document.EnsureModifiable();
            Element copy = Copy(document, element);
            Apply(copy, Transform.CreateTranslation(translation));
            return new List<ElementId> { copy.Id };
        }

        private static Element Target(Document document, ElementId id)
        {
            if (document == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            }
            Element element = document.GetElement(id);
            if (element == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element " + id + " does not exist in the document.", nameof(id));
            }
            return element;
        }

        private static void Apply(Element element, Transform transform)
        {
            if (!element.ApplyTransform(transform))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element " + element.Id + " cannot be moved.");
            }
        }

        private static Element Copy(Document document, Element element)
        {
            Element copy = element.CreateCopy();
            if (copy == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element " + element.Id + " cannot be copied.");
            }
            document.AddElement(copy);
            return copy;
        }
    }
}
