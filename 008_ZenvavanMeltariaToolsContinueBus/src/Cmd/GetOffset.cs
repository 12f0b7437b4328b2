/*
 * Reads an element's offset in Revit internal feet. Cable trays use the bottom raceway offset
 * parameter; every other element uses the generic offset parameter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd
{
    internal class GetOffset : IOperation<double>
    {
        #region Сonstructers & fields
        private readonly Element element;
        public GetOffset(Element element)
        {
            this.element = element;
        }
        #endregion
        #region Override methods
        public Status Set(out double param)
        {
            var offset = 0d;
            // Only CableTray instances match, so tray fittings, which are family instances, read
            // the generic offset instead.
            if (element is CableTray)
            {
                offset = element.get_Parameter(BuiltInParameter.ELEC_RACEWAY_BOTTOM_OFFSET).AsDouble();
            }
            else
            {
                offset = element.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble();
            }
            param = offset;
           return Status.Run();
        }
        #endregion
    }
}
