/*
 * Sets a cable tray's height and width from the given pair, and swaps them when the tray's curve
 * normal lines up with the up direction of a connected busbar fitting on the same line. Set walks
 * the tray's connectors and takes the first connected fitting that has a BusbarType parameter and
 * the same LineName value. It then uses UnitBusbar to find that fitting's connector vector at the
 * same origin and compares the two directions. Only the first fitting that passes every check
 * decides the sizes; if none passes, the tray is left unchanged.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.RotateUnit;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Устанавливает сечение кабеля в соответствии с линиями к котом он присоеденен
    /// </summary>
    public class RotateCable : IOperation
    {
        private readonly Document doc;
        private readonly CableTray cable;
        private readonly double height;
        private readonly double width;

        public RotateCable(Document doc, CableTray cable, double height, double width)
        {
            this.doc = doc;
            this.cable = cable;
            this.height = height;
            this.width = width;
        }

        public Status Set()
        {
            var connectors = Util.GetConnectors(cable);
            var lineName = cable.get_Parameter(M_ParameterSet.LineName.Guid).AsString();
            // The tray's own orientation, compared below with the fitting's up direction.
            var normal = cable.CurveNormal;
            // Becomes true after the first resize, so any later connectors are ignored.
            var isDo = false;
            foreach (var c in connectors)
            {
                if(isDo) break;
                if(!c.IsConnected) continue;
                var e = Util.GetReferenceOfConnector(c);
                if(e == null) continue;
                var fm = e as FamilyInstance;
                if(fm == null) continue;
                var tsc = fm.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid);
                if(tsc == null) continue;
                var ln = fm.get_Parameter(M_ParameterSet.LineName.Guid).AsString();
                // Fittings on another line are skipped. Two null line names compare as equal.
                if(lineName != ln) continue;
                var un = UnitBusbar.Create(fm);
                var vectors = un.ConnectorVectors(true);
                if(vectors == null) continue;
                // The fitting's connector is paired with the tray's connector by position, within
                // 0.001 internal length units.
                var v = vectors.FirstOrDefault(e1 => e1.Origin.IsAlmostEqualTo(c.Origin, 0.001));
                if(v == null) continue;
                var up = v.UpDirection;
                // A parallel or antiparallel up direction applies the pair swapped. For example,
                // given height 0.1 and width 0.3, the tray ends up 0.3 high and 0.1 wide. Any
                // other direction applies the values as given.
                if (up.IsAlmostEqualTo(normal, 0.001) || up.Negate().IsAlmostEqualTo(normal, 0.001))
                {
                    cable.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(width);
                    cable.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(height);
                }
                else
                {
                    cable.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(height);
                    cable.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(width);
                }

                isDo = true;
            }
            
            return Status.Run();
        }
    }
}
