/*
 * Returns a height value for an element. Family instances read the shared Height parameter, and
 * other elements give the larger of their cable tray width and height.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Rotate.Cmd
{
public class GetHeightFromCable : IOperation<double>
{
    private readonly Element element;

    public GetHeightFromCable(Element element)
    {
        this.element = element;
    }

    public Status Set(out double param)
    {
        if (element is FamilyInstance)
        {
            var height = element.get_Parameter(M_ParameterSet.Height.Guid).AsDouble();

            param = height;
        }
        else
        {
            var overallWidthParam = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);
            var overallHeightParam = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM);

            var widt = overallWidthParam.AsDouble();
            var height = overallHeightParam.AsDouble();

            // The larger dimension is taken whatever the orientation. For example, width 0.4 and
            // height 0.2 give 0.4.
            param = widt > height ? widt : height;
        }

        return Status.Run();
    }
}
}
