/*
 * Compares Revit elements by the integer value of their ids, with a matching hash, so sets and
 * Distinct treat same-id elements as one.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Zenvavan.Meltaria.Tools.Script
{
    public class ElementEqualityComparer : IEqualityComparer<Element>
    {
        public bool Equals(Element x, Element y)
        {
            return x.Id.IntegerValue.Equals(y.Id.IntegerValue);
        }

        public int GetHashCode(Element obj)
        {
            return obj.Id.IntegerValue.GetHashCode();
        }
    }
}
