using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using System;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.DivideBusbar.Cmd
{
    /// <summary>
    /// Places one instance of the straight busbar symbol at the model origin as a template for
    /// later positioning, and sets its amperage.
    /// </summary>
    class CreateBusbar : IOperation<FamilyInstance>
    {
        private readonly CachedDocs.Documents docs;
        private readonly FamilySymbol symbol;
        private readonly AmperageType amperage;

        public CreateBusbar(
            CachedDocs.Documents docs,
            FamilySymbol symbol,
            AmperageType amperage)
        {
            this.docs = docs;
            this.symbol = symbol;
            this.amperage = amperage;
        }

        public Status Set(out FamilyInstance param)
        {
            param = null;

            // Активируем семейство, если оно не активно
            if (!symbol.IsActive) symbol.Activate();
            // Размещаем семейство
            var instance = docs.Doc.Create.NewFamilyInstance(
                XYZ.Zero, symbol, StructuralType.NonStructural);
            // The enum value is stored as a double. This throws if the family has no Amperage
            // shared parameter.
            instance.get_Parameter(M_ParameterSet.Amperage.Guid).Set((double)(int) amperage);
            param = instance;
            return Status.Run();
        }
    }
}
