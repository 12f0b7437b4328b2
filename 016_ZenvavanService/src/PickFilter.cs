/*
 * A Revit selection filter that admits elements either by built-in category or by exact runtime
 * type, depending on which constructor built it, while letting every reference through.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Zenvavan.Service
{
    public class PickFilter : ISelectionFilter
    {
        BuiltInCategory[] SelCats;
        Type[] Types;
        public PickFilter(params BuiltInCategory[] cat)
        {
            SelCats = cat;
        }
        public PickFilter(params Type[] types)
        {
            Types = types;
        }
        public bool AllowElement(Element elem)
        {
            // Only one of the two arrays is set by a constructor, so a non-null category list
            // decides alone and the type list is used otherwise.
            if (SelCats != null)
            {
                foreach (var c in SelCats)
                {
                    // Elements without a category never match a category filter.
                    if (elem.Category != null && elem.Category.Id.IntegerValue == (int)c)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // by type
                foreach (var ty in Types)
                {
                    // Exact type equality, so an element whose type derives from a listed type is
                    // rejected.
                    if (elem.GetType() == ty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        public bool AllowReference(Reference r, XYZ p)
        {
            return true;
        }
    }
}
