/*
 * Collects the straight busbar fittings that can be reached from a starting element through chains
 * of straight fittings only. GetCablesRecurcive follows each connector's reference and adds each
 * unvisited fitting whose symbol's BusbarType is Straight, then recurses from it. The walk
 * therefore stops at cable trays, at non-straight fittings and at fittings without that parameter.
 * The start element is added only when a straight neighbour's connector leads back to it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class GetSegmentElements : IOperation<IEnumerable<Element>>
    {
        private readonly Element straight;
        public GetSegmentElements(Element straight)
        {
            this.straight = straight;
        }

        public Status Set(out IEnumerable<Element> param)
        {
            var curves = new List<Element>();
            GetCablesRecurcive(straight, ref curves);
            // An empty walk gives null rather than an empty sequence, with Run status either way.
            param = curves.Count > 0 ? curves : null;
            return Status.Run();
        }

        private void GetCablesRecurcive(Element straight, ref List<Element> curves)
        {
            var connectors = Util.GetConnectors(straight);
            foreach (var connector in connectors)
            {
                var r = Util.GetReferenceOfConnector(connector);

                var fire = r as FamilyInstance;
                if (fire != null)
                {
                    var tsc = fire.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid);
                    if (tsc != null)
                    {
                        var typeCable = tsc.AsInteger();
                        if (typeCable == (int) BusbarType.Straight &&
                            curves.FirstOrDefault(e => e.Id == fire.Id) == null)
                        {
                            curves.Add(fire);
                            GetCablesRecurcive(fire, ref curves);
                        }
                    }
                }
            }
        }
    }
}
