// Stand-in for Revit's RevitAPI.dll: FilteredElementCollector and the element filters the add-in uses.
// Written for this project from its callers; not Autodesk code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        internal ElementFilter()
        {
        }

        internal abstract bool Passes(Element element);
    }

    /// <summary>
    /// Passes elements whose extents meet the outline (touching counts). Extents: cable trays — their run
    /// widened by half the larger section side; instances — the box of the origin and the connector origins;
    /// model lines — their end points.
    /// </summary>
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private const double Tolerance = 1e-9;

        public BoundingBoxIntersectsFilter(Outline outline)
        {
            Outline = outline ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(outline));
        }

        internal Outline Outline { get; }

        internal override bool Passes(Element element)
        {
            Outline extents = element.GetExtents();
            return extents != null && extents.Intersects(Outline, Tolerance);
        }
    }

    /// <summary>
    /// Query over the document's elements in id order, evaluated when enumerated or extracted. As in Revit, a
    /// collector must have at least one filter before extraction (InvalidOperationException otherwise), and
    /// the (document, ids) form refuses an empty id collection. OfClass matches the class and its subclasses.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;
        private readonly List<ElementId> scope;
        private readonly List<Func<Element, bool>> filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            this.document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
            : this(document)
        {
            if (elementIds == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(elementIds));
            }
            if (elementIds.Count == 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The input element id collection is empty.", nameof(elementIds));
            }
            scope = elementIds.ToList();
        }

        public FilteredElementCollector OfClass(Type type)
        {
            if (type == null || !typeof(Element).IsAssignableFrom(type))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not an Element type.", nameof(type));
            }
            filters.Add(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            int id = (int)category;
            filters.Add(e => e.Category != null && e.Category.Id.IntegerValue == id);
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            if (filter == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(filter));
            }
            filters.Add(filter.Passes);
            return this;
        }

        public IList<Element> ToElements()
        {
            return Evaluate();
        }

        public ICollection<ElementId> ToElementIds()
        {
            return Evaluate().Select(e => e.Id).ToList();
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return Evaluate().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private List<Element> Evaluate()
        {
            if (filters.Count == 0)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The collector does not have a filter applied. Extraction or iteration of elements is not permitted.");
            }
            IEnumerable<Element> source = scope == null
                ? document.AllElements()
                : scope.Select(document.GetElement).Where(e => e != null).Distinct().OrderBy(e => e.Id.IntegerValue);
            return source.Where(e => filters.All(f => f(e))).ToList();
        }
    }
}
