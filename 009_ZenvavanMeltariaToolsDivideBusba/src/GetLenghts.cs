/*
 * Splits the straight distance between the first and last connector into segment lengths. Modules
 * are 4000 mm for the Moveis serial type and 3000 mm otherwise. A run no longer than one module
 * stays whole, and an exact multiple becomes whole modules. Otherwise the result is whole modules
 * plus the remainder. A remainder under 500 mm is avoided by shortening the last module by 1000 mm
 * and adding that 1000 mm to the remainder. All values are in feet, converted from millimetres.
 */
using static Zenvavan.CachedDocs;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using Zenvavan.Meltaria.Tools.Model;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using static Autodesk.Revit.UI.Selection.Selection;
using System;

namespace Zenvavan.Meltaria.Tools.DivideBusbar.Cmd
{
    internal class GetLenghts : IOperation<IEnumerable<double>>
    {
        readonly private double modul;
        readonly private IEnumerable<Connector> cableConectors;
        readonly private double min = Util.MmToFoot(500);
        public GetLenghts(IEnumerable<Connector> cableConectors, SerialType serialType)
        {
            if (serialType == SerialType.Moveis){ modul = Util.MmToFoot(4000); }
            else { modul = Util.MmToFoot(3000); }
            this.cableConectors = cableConectors;
        }
        public Status Set(out IEnumerable<double> param)
        {
            // Only the straight distance between the two end connectors counts. The order of the
            // connectors does not change it.
            double allLength = (cableConectors.First().Origin - cableConectors.Last().Origin).GetLength();
            List<double> lengths = new List<double>();
            if (Math.Abs(allLength - modul) < 1e-07){
                param = new List<double> { allLength};
                return Status.Run();
            }
            if (allLength < modul)
            {
                param = new List<double> { allLength };
                return Status.Run();
            }
            int n = (int)(allLength / modul);
            double rest = allLength - n * modul;
            // An exact multiple stays whole modules: 6000 mm gives 3000, 3000.
            if (rest < 1e-07) { param = Enumerable.Repeat(modul, n).ToList(); return Status.Run(); }
            // Example with 3000 mm modules and a 6300 mm run: n is 2 and rest is 300, which is
            // below 500. n drops to 1, giving 3000, 2000 and 1300 mm, which still sum to 6300.
            if(rest < min)
            {
                n--;
                for (int i = 0; n > i; i++)
                {
                    lengths.Add(modul);
                }
                lengths.Add(modul - Util.MmToFoot(1000));
                lengths.Add(Util.MmToFoot(1000) + rest);
            }
            else
            {
                // Example with 3000 mm modules and a 7000 mm run: the result is 3000, 3000 and
                // 1000 mm.
                for (int i = 0; n > i; i++)
                {
                    lengths.Add(modul);
                }
                lengths.Add(rest);
            }
            param = lengths;
            return Status.Run();
        }
    }
}
