/*
 * Writes a family type id into one built-in parameter on the type of a given element. The
 * element's type is fetched through its type id, and the parameter named by bip receives
 * familySymbolId. Because the change lands on the type, every element sharing that type sees it.
 */
using Autodesk.Revit.DB;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class SetCurveTypeToCable : IOperation
    {
        private readonly CachedDocs.Documents docs;
        private readonly Element conduit;
        private readonly BuiltInParameter bip;
        private readonly ElementId familySymbolId;

        public SetCurveTypeToCable(CachedDocs.Documents docs, Element conduit, BuiltInParameter bip, ElementId familySymbolId)
        {
            this.docs = docs;
            this.conduit = conduit;
            this.bip = bip;
            this.familySymbolId = familySymbolId;
        }

        public Status Set()
        {
            var elementType = docs.Doc.GetElement(conduit.GetTypeId()) as ElementType;
            elementType.get_Parameter(bip).Set(familySymbolId);
            return Status.Run();
        }
    }
}
