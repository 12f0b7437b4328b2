/*
 * Returns a width in feet for an element. Family instances get 120 mm or 125 mm, and other
 * elements get either their cable tray width or their height.
 */
using System;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Rotate.Cmd
{
public class GetWidthFromCable : IOperation<double>
{
    private readonly Element element;

    public GetWidthFromCable(Element element)
    {
        this.element = element;
    }

    public Status Set(out double param)
    {
        if (element is FamilyInstance)
        {
            var widt = element.get_Parameter(M_ParameterSet.CastBusbar.Guid).AsInteger();

            // A CastBusbar value of 1 maps to 120 mm; any other integer, including 0, maps to 125
            // mm.
            param = widt == 1 ? 120.0.MmToFoot() : 125.0.MmToFoot();
        }
        else
        {
            var width = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble();
            var height = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble();

            // The width is returned when it already equals 120 or 125 mm within 1e-9 ft. Otherwise
            // the height is returned: for example, width 300 mm and height 120 mm give 120 mm.
            if (Math.Abs(width - 120.0.MmToFoot()) < 0.000000001 ||
                Math.Abs(width - 125.0.MmToFoot()) < 0.000000001)
                param = width;
            else
                param = height;
        }

        return Status.Run();
    }
}
}
