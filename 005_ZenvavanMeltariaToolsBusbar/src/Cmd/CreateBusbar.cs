using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Busbar.Cmd
{
    /// <summary>
    /// Создание секции шинопровода в точке
    /// </summary>
    class CreateBusbar : IOperation<FamilyInstance>
    {
        private readonly Document doc;
        private readonly FamilySymbol symbol;
        private readonly AmperageType amperage;
        private readonly XYZ origin;

        public CreateBusbar(Document doc, FamilySymbol symbol, AmperageType amperage, XYZ origin)
        {
            this.doc = doc;
            this.symbol = symbol;
            this.amperage = amperage;
            this.origin = origin;
        }

        public Status Set(out FamilyInstance param)
        {
            if (!symbol.IsActive) symbol.Activate();
            param = doc.Create.NewFamilyInstance(origin, symbol, StructuralType.NonStructural);
            // The rating is held as a double in amperes, as every other writer stores it.
            param.get_Parameter(M_ParameterSet.Amperage.Guid).Set((double)(int)amperage);
            return Status.Run();
        }
    }
}
