using System;
using Autodesk.Revit.DB;

namespace Zenvavan.Service
{
    public static class Utility
    {
        /// <summary>
        /// The instance parameter with this guid, else the one of the instance's type; null when
        /// neither has it.
        /// </summary>
        public static Parameter GetParameter2(Element element, Guid guid)
        {
            return element.get_Parameter(guid) ?? (element as FamilyInstance)?.Symbol?.get_Parameter(guid);
        }
    }
}
