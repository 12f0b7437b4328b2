/*
 * Toggles the integer neutral parameter on the element instance: 1 becomes 0, and any other value,
 * such as 0 or 2, becomes 1.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.PhaseOrder.Cmd
{
    internal class OrderStraightBusbar : IOperation
    {
        private readonly Documents docs;
        private readonly Element el;

        public OrderStraightBusbar(Documents docs, Element el)
        {
            this.docs = docs;
            this.el = el;
        }

        public Status Set()
        {
            var value = this.el.get_Parameter(M_ParameterSet.Neutral.Guid);
            // The parameter is looked up again for the write, and value serves only for the test.
            this.el.get_Parameter(M_ParameterSet.Neutral.Guid).Set(value.AsInteger() == 1 ? 0 : 1);
            return Status.Run();
        }
    }
}
