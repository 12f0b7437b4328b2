/*
 * Chooses how to reorder one busbar element from the integer type code on its family type. Codes
 * below 200 flip the neutral through OrderStraightBusbar. Higher codes go to
 * OrderAngleVerticalHorisontal only when their remainder by 600 is above 99.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.RotateUnit;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.PhaseOrder.Cmd
{
    public class OrderElement : IOperation
    {
        private readonly Documents docs;
        private readonly IRepository repo;
        private readonly FamilyInstance element;

        public OrderElement(Documents docs, IRepository repo, FamilyInstance element)
        {
            this.docs = docs;
            this.repo = repo;
            this.element = element;
        }

        public Status Set()
        {
            using (Operator localPool = new Operator())
            {
                var paramType = element.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid);
                // Families without the bus duct type code, such as panels, are left unchanged.
                if (paramType == null)
                    return Status.Run();
                var tr = element.GetTotalTransform();

                if (paramType.AsInteger() < 200)
                {
                    localPool.RunOperation(new OrderStraightBusbar(docs, element));
                }
                else
                {
                    // Examples: 250 leaves remainder 250 and is reordered, while 650 leaves 50 and
                    // 1200 leaves 0, so both stay as they are.
                    if (paramType.AsInteger() % 600 > 99)
                    {
                        var fi = element as FamilyInstance;

                        localPool.RunOperation(new OrderAngleVerticalHorisontal(docs, repo, fi));
                    }
                }
            }
            // Returns Run whatever the inner operations did.
            return Status.Run();
        }
    }
}
