// Stand-in for Revit's RevitAPIUI.dll: the user's selection and interactive picks.
// Written for this project from its callers; not Autodesk code.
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
    /// The current selection and the pick prompts. No user here: every pick ends the way a user ends it,
    /// with Esc (OperationCanceledException).
    /// </summary>
    public class Selection
    {
        private readonly UIDocument uiDocument;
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
            throw new Autodesk.Revit.Exceptions.OperationCanceledException();
        }

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            throw new Autodesk.Revit.Exceptions.OperationCanceledException();
        }
    }
}
