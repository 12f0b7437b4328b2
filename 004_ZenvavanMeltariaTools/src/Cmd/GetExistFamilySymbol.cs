using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Returns the id of the fitting type already loaded for the catalogue element, found by the
    /// element Guid stamped into the family, or null when the project has none.
    /// </summary>
    public class GetExistFamilySymbol : IOperation<ElementId>
    {
        private readonly Document doc;
        private readonly Base.Data.Element element;

        public GetExistFamilySymbol(Document doc, Base.Data.Element element)
        {
            this.doc = doc;
            this.element = element;
        }

        public Status Set(out ElementId param)
        {
            param = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_CableTrayFitting)
                .FirstOrDefault(e => e.get_Parameter(M_ParameterSet.ME_GuidType.Guid)?.AsString() == element.Guid)?.Id;
            return Status.Run();
        }
    }
}
