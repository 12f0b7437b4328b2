/*
 * Produces one busbar instance per segment length, in the order of the lengths. The given instance
 * takes the first length on its Length parameter and stays first in the result. Each further
 * length gets a copy of that instance, shifted i feet along Y, with its own Length set. The shift
 * only keeps the copies apart; PlaceBusbars takes these instances and moves them to their final
 * positions.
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
using Autodesk.Revit.DB.Mechanical;
using static Autodesk.Revit.UI.Selection.Selection;

namespace Zenvavan.Meltaria.Tools.DivideBusbar.Cmd
{
    internal class GetBusbars : IOperation<IEnumerable<FamilyInstance>>
    {
        private readonly Documents docs;
        private readonly FamilyInstance fi;
        private readonly IEnumerable<double> lenghts;
        public GetBusbars(Documents docs, FamilyInstance fi, IEnumerable<double> lenghts)
        {
            this.docs = docs;
            this.fi = fi;
            this.lenghts = lenghts;
        }
        public Status Set(out IEnumerable<FamilyInstance> param)
        {
            fi.get_Parameter(M_ParameterSet.Length.Guid).Set(lenghts.First());
            List<FamilyInstance> instances = new List<FamilyInstance>() { fi };
            if(lenghts.Count() > 1)
            {
                for(int i = 1; lenghts.Count() > i; i++)
                {
                    // CopyElement returns the ids of the new elements, and the first one is taken
                    // as the copy.
                    var ids = ElementTransformUtils.CopyElement(docs.Doc, fi.Id, XYZ.BasisY * i);
                    var ins = docs.Doc.GetElement(ids.First()) as FamilyInstance;
                    ins.get_Parameter(M_ParameterSet.Length.Guid).Set(lenghts.ElementAt(i));
                    instances.Add(ins);
                }
            }
            param = instances;
            return Status.Run();
        }
    }
}
