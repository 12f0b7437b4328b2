// Stand-in for Revit's RevitAPIUI.dll: the user's selection and interactive picks, answered from a queue the
// host fills. Written for this project from its callers; not Autodesk code.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Element,
        PointOnElement,
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);

        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// The current selection and the pick prompts. Host side: EnqueuePick / EnqueuePicks / EnqueueCancel
    /// script what the user clicks. A pick whose element is missing or refused by the filter (AllowElement;
    /// for point picks also AllowReference) is skipped, as Revit would not accept that click, and the next
    /// answer is used. An empty queue or a scripted cancel throws OperationCanceledException (Esc).
    /// </summary>
    public class Selection
    {
        private readonly UIDocument uiDocument;
        private readonly Queue<PickAnswer> answers = new Queue<PickAnswer>();
        private List<ElementId> selected = new List<ElementId>();

        internal Selection(UIDocument uiDocument)
        {
            this.uiDocument = uiDocument;
        }

        public ICollection<ElementId> GetElementIds()
        {
            return selected.Where(id => uiDocument.Document.GetElement(id) != null).ToList();
        }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            if (elementIds == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(elementIds));
            }
            selected = elementIds.Distinct().ToList();
        }

        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            return PickObject(objectType, null, statusPrompt);
        }

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                PickAnswer answer = NextAnswer();
                foreach (PickItem item in answer.Items)
                {
                    Reference reference = Accept(objectType, selectionFilter, item);
                    if (reference != null)
                    {
                        return reference;
                    }
                }
            }
        }

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            PickAnswer answer = NextAnswer();
            return answer.Items.Select(item => Accept(objectType, selectionFilter, item)).Where(r => r != null).ToList();
        }

        #region Stand-in host side (not Revit API)

        /// <summary>Stand-in host side: the user clicks this element (for point picks at the point; by default its location).</summary>
        public void EnqueuePick(ElementId elementId, XYZ globalPoint = null)
        {
            answers.Enqueue(new PickAnswer(new[] { new PickItem(elementId, globalPoint) }, false));
        }

        /// <summary>Stand-in host side: one PickObjects answer — these elements, then Finish.</summary>
        public void EnqueuePicks(params ElementId[] elementIds)
        {
            answers.Enqueue(new PickAnswer(elementIds.Select(id => new PickItem(id, null)), false));
        }

        /// <summary>Stand-in host side: the user presses Esc at the next pick.</summary>
        public void EnqueueCancel()
        {
            answers.Enqueue(new PickAnswer(new PickItem[0], true));
        }

        #endregion

        private PickAnswer NextAnswer()
        {
            if (answers.Count == 0)
            {
                throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            }
            PickAnswer answer = answers.Dequeue();
            if (answer.Cancel)
            {
                throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            }
            return answer;
        }

        private Reference Accept(ObjectType objectType, ISelectionFilter filter, PickItem item)
        {
            Element element = uiDocument.Document.GetElement(item.ElementId);
            if (element == null)
            {
                return null;
            }
            if (filter != null && !filter.AllowElement(element))
            {
                return null;
            }
            XYZ point = item.Point;
            if (objectType == ObjectType.PointOnElement)
            {
                point = point ?? DefaultPoint(element);
            }
            Reference reference = new Reference(element.Id, point);
            if (objectType != ObjectType.Element && filter != null && !filter.AllowReference(reference, point))
            {
                return null;
            }
            return reference;
        }

        private static XYZ DefaultPoint(Element element)
        {
            switch (element.Location)
            {
                case LocationPoint point:
                    return point.Point;
                case LocationCurve curve when curve.Curve.IsBound:
                    return (curve.Curve.GetEndPoint(0) + curve.Curve.GetEndPoint(1)) * 0.5;
                default:
                    return XYZ.Zero;
            }
        }

        private sealed class PickItem
        {
            public PickItem(ElementId elementId, XYZ point)
            {
                ElementId = elementId;
                Point = point;
            }

            public ElementId ElementId { get; }

            public XYZ Point { get; }
        }

        private sealed class PickAnswer
        {
            public PickAnswer(IEnumerable<PickItem> items, bool cancel)
            {
                Items = items.ToList();
                Cancel = cancel;
            }

            public List<PickItem> Items { get; }

            public bool Cancel { get; }
        }
    }
}
