/*
 * Snapshots the selected element into a SelectionCableData before the element is resized, keeping
 * its original width and height and the size to carry forward. A cable tray fitting takes its size
 * from shared parameters and has its amperage parameter set to zero. Any other element takes its
 * size from the built-in tray parameters and is then resized to the square section of the busbar
 * that has the same line name. In both cases the busbar line named by the element is fetched
 * through the operator pool and stored on the result. Parameters are written in place, so a Revit
 * transaction must be open.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;

using Zenvavan.Meltaria.Tools.ContinueBusbar.Model;

using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

using Zenvavan.Service;

using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.Cmd;

namespace Zenvavan.Meltaria.Tools.ContinueBusbar.Cmd
{
    internal class CreateSelectionCableData : IOperation<SelectionCableData>
    {
        #region Сonstructers & fields
        private readonly Element selectionElement;
        private readonly IOperator pool;
        public CreateSelectionCableData(Element selectionElement, IOperator pool)
        {
            this.selectionElement = selectionElement;
            this.pool = pool;
        }
        #endregion
        #region Override methods
        public Status Set(out SelectionCableData param)
        {
            

            var data = new SelectionCableData()
            {
                SelectionElement = selectionElement
            };
            // Fittings keep their size in shared parameters; trays use the built-in cable tray width
            // and height.
            if (selectionElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTrayFitting)
            {
                data.SelHeight = selectionElement.get_Parameter(M_ParameterSet.Height.Guid).AsDouble();
                data.SelWidth = selectionElement.get_Parameter(M_ParameterSet.Width.Guid).AsDouble();
                data.OldHeight = data.SelHeight;
                data.OldWidth = data.SelWidth;
                var selectionElementAmperage = selectionElement.get_Parameter(M_ParameterSet.Amperage.Guid).AsDouble();
                selectionElement.get_Parameter(M_ParameterSet.Amperage.Guid).Set(0d);
            }
            else
            {
                data.NameLine = data.NameLine ?? selectionElement.get_Parameter(M_ParameterSet.LineName.Guid).AsString();
                // GetBusBarData returns every busbar in the document, and the next line picks the
                // first one whose line name matches the selection's.
                pool.RunOperation(new GetBusBarData(selectionElement.Document, BusbarLine.Guid), out var busbarData);
                var busbar = busbarData.FirstOrDefault(e => e.LineName == data.NameLine);
                var width = selectionElement.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble();
                var height = selectionElement.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble();

                data.OldHeight = height;
                data.OldWidth = width;
                // A height of exactly 120 or 125 mm means the element already has busbar size, so
                // the width is used instead. For example, width 300 mm and height 125 mm give
                // SelHeight 300 mm; width 100 mm and height 200 mm give SelHeight 200 mm.
                data.SelHeight = Math.Abs(height - Service.Util.MmToFoot(120)) < 1e-9 || Math.Abs(height - Service.Util.MmToFoot(125)) < 1e-9 ? width : height;
                // Continuing the examples: height 125 mm differs from SelHeight 300 mm, so
                // SelWidth is 125 mm; height 200 mm equals SelHeight, so SelWidth is the width,
                // 100 mm.
                data.SelWidth = Math.Abs(height - data.SelHeight.Value) < 1e-9 ? width : height;
                // Width and height both become 120 mm for the M90 series and 125 mm otherwise,
                // converted to Revit's internal feet.
                selectionElement.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(busbar.SerialType == SerialType.M90 ? Service.Util.MmToFoot(120) : Service.Util.MmToFoot(125));
                selectionElement.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(busbar.SerialType == SerialType.M90 ? Service.Util.MmToFoot(120) : Service.Util.MmToFoot(125));

            }
            // In the fitting branch the line name is read here for the first time; in the other
            // branch, ?? keeps the value already read.
            data.NameLine = data.NameLine ?? selectionElement.get_Parameter(M_ParameterSet.LineName.Guid).AsString();
            pool.RunOperation(new GetBusbarLine(selectionElement.Document, data.NameLine), out var selectedBusbar);
            data.SelectionBusbar = selectedBusbar;
            param = data;
            return Status.Run();
        }
        #endregion
    }
}
