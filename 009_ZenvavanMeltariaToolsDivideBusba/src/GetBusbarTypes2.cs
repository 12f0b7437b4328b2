/*
 * Returns one family type per requested segment length, in the order of the lengths. A type
 * matches when its A parameter equals the length within 1e-07 and its Amperage equals the Amperage
 * of the source instance's type. Matching types are searched for among all types of the source
 * family. When none matches, the source type is duplicated and named from the amperage and the
 * length in millimetres, and its A is set to the length. The new type joins the search list, so a
 * later equal length reuses it.
 */
using static Zenvavan.CachedDocs;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using Zenvavan.Meltaria.Tools.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace Zenvavan.Meltaria.Tools.DivideBusbar.Cmd
{
    internal class GetBusbarTypes2 : IOperation<IEnumerable<ElementType>>
    {
        private readonly Documents docs;
        private readonly FamilyInstance fi;
        private readonly IEnumerable<double> lenghts;
        public GetBusbarTypes2(Documents docs, FamilyInstance fi, IEnumerable<double> lenghts)
        {
            this.docs = docs;
            this.fi = fi;
            this.lenghts = lenghts;
        }
        public Status Set(out IEnumerable<ElementType> param)
        {
            var famIds = fi.Symbol.Family.GetFamilySymbolIds().Cast<ElementId>();
            var fiTypes = new List<ElementType>();
            foreach (var item in famIds)
            {
                fiTypes.Add(docs.Doc.GetElement(item) as ElementType);
            }
            List<ElementType> types = new List<ElementType>();
            // Amperage is read once from the source type and compared with exact equality. Only A
            // gets a tolerance.
            double amperage = fi.Symbol.get_Parameter(M_ParameterSet.Amperage.Guid).AsDouble();
            for (int i = 0; lenghts.Count() > i; i++)
            {
                // The types created in earlier passes are searched too. For lengths 3000, 3000 and
                // 1200 mm with no 3000 type present, the first pass creates that type and the
                // second pass finds it.
                var type = fiTypes.FirstOrDefault(e =>
                {
                    double a = e.get_Parameter(M_ParameterSet.A.Guid).AsDouble();
                    double am = e.get_Parameter(M_ParameterSet.Amperage.Guid).AsDouble();
                    if(Math.Abs(a - lenghts.ElementAt(i)) < 1e-07 && am == amperage) { return true; }
                    return false;
                    
                });
                if(type == null)
                {
                    // Both numbers in the name are truncated to int. The length is first rounded
                    // to whole millimetres, so 1300.4 mm appears as 1300.
                    var newType = fi.Symbol.Duplicate($"E3 3L+N+PE {(int)amperage}A-{(int)Math.Round(Util.FootToMm(lenghts.ElementAt(i)))}");
                    newType.get_Parameter(M_ParameterSet.A.Guid).Set(lenghts.ElementAt(i));
                    fiTypes.Add(newType);
                    types.Add(newType);
                }
                else
                {
                    types.Add(type);
                }
            }
            param = types;
            return Status.Run();
        }
    }
}
