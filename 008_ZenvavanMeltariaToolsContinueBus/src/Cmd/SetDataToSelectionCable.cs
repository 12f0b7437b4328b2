/*
 * Writes values from a SelectionCableData onto the selected Revit element, giving a cable tray its
 * width and height and any other element an amperage value from the chosen busbar, then reports
 * the outcome as a Status.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.ContinueBusbar.Model;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using System;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd
{
    internal class SetDataToSelectionCable : IOperation
    {
        private readonly SelectionCableData data;

        public SetDataToSelectionCable(SelectionCableData data) => this.data = data;

        public Status Set()
        {
            try
            {
                // Categories are compared by integer id; for any other element, the busbar's
                // AmperageType enum is stored as its numeric value, cast through int to double.
                if (data.SelectionElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTray)
                {
                    // An empty SelWidth or SelHeight throws when read through Value, and the catch
                    // turns that into a failed Status.
                    data.SelectionElement.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(data.SelWidth.Value);
                    data.SelectionElement.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(data.SelHeight.Value);
                }
                else
                    data.SelectionElement.get_Parameter(M_ParameterSet.Amperage.Guid).Set((double)(int)data.SelectionBusbar.AmperageType);
                return Status.Run();
            }
            catch (Exception e)
            {
                // Any exception, such as a missing parameter, fails the step with its message; the
                // width may already be written when the height fails.
                return Status.Failed(e.Message);
            }
        }
    }
}
