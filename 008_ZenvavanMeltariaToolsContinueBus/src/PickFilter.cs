/*
 * Restricts interactive picking to specific elements. An element is accepted only when its
 * category matches one of the given built-in categories and its id is in the given set. Every
 * reference on an accepted element is allowed.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar
{
    public class PickFilter: ISelectionFilter
    {
        private readonly Document doc;
        /// <summary>
        /// Stored as passed; a lazy LINQ sequence is evaluated again on every Contains call.
        /// </summary>
        private readonly IEnumerable<ElementId> elements;
        private BuiltInCategory[] SelCats;

        public PickFilter( Document doc, IEnumerable<ElementId> elements, params BuiltInCategory[] cat)
        {
            this.doc = doc;
            this.elements = elements;
            SelCats = cat;
        }

      

        public bool AllowElement(Element elem)
        {
            // With no categories passed, the loop never runs and no element can be picked.
            foreach (BuiltInCategory f in SelCats)
            {
                if (elem.Category != null && elem.Category.Id.IntegerValue == (int)f && elements.Contains(elem.Id)) 
                    return true; 
            } 
            return false; 
        }

        public bool AllowReference(Reference r, XYZ p)
        {
            return true;
        }
    }
}
