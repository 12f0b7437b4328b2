/*
 * Copies a BusbarLine's name, series, material, protection and current onto the shared parameters
 * of a busbar family instance. ConfigType and PositionType are not written.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class SetParametersToBusbar : IOperation
    {
        private readonly FamilyInstance el;
        private readonly BusbarLine line;

        public SetParametersToBusbar(FamilyInstance fi, BusbarLine line)
        {
            el = fi;
            this.line = line;
        }

        public Status Set()
        {
            // LineName is read without ?., so an instance that lacks it throws here, while the
            // other parameters are skipped when absent.
            el.get_Parameter(M_ParameterSet.LineName.Guid).Set(line.LineName);
            el.get_Parameter(M_ParameterSet.CastBusbar.Guid)?.Set((line.SerialType == SerialType.CastBusbar) ? 1 : 0);
            el.get_Parameter(M_ParameterSet.Copper.Guid)?.Set((line.MaterialType == MaterialType.Copper) ? 1 : 0);
            // The enum value is the IP code itself, so IP66 writes 66.
            el.get_Parameter(M_ParameterSet.IpType.Guid)?.Set((int) line.ProtectionType);
            // Writes the current in amperes, for example A1000 gives 1000.
            el.get_Parameter(M_ParameterSet.Amperage.Guid)?.Set((double) (int) line.AmperageType);
            return Status.Run();
        }
    }
}
