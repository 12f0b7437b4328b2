/*
 * Swaps the values of an element's cable tray width and height parameters, so a 300 by 100 tray
 * becomes 100 by 300. It always reports Status.Run.
 */
using Autodesk.Revit.DB;
using static Zenvavan.CachedDocs;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Rotate.Cmd
{
public class RotateCableElement : IOperation
{
    private readonly Documents docs;

    private readonly IRepository repo;

    private readonly Element element;

    public RotateCableElement(Documents docs, IRepository repo, Element element)
    {
        this.docs = docs;
        this.repo = repo;
        this.element = element;
    }

    public Status Set()
    {
        var overallWidthParam = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);
        var overallHeightParam = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM);

        // Both values are read before either Set. Without this, the second write would use the
        // overwritten width instead of the original one.
        var width = overallWidthParam.AsDouble();
        var height = overallHeightParam.AsDouble();

        overallWidthParam.Set(height);
        overallHeightParam.Set(width);
        
        return Status.Run();
    }
}
}
